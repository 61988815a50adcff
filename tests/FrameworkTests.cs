/*
 * Runs the UI framework and its data layer against a game built fresh by Game.Start, and checks
 * five things: the loading screen's progress and hand-off to the sign-in screen (also when one
 * asset bundle file is absent), the UI manager's reuse of screens and its next-frame async open,
 * event delivery and removal, config-table lookup, and the conversion of an xlsx workbook to CSV.
 * Engine.StreamingAssetsPath is static and later tests read the real assets from it, so the tests
 * that point it elsewhere put it back in a finally block. WriteWorkbook builds a workbook by hand
 * as a zip of XML parts, so the converter gets known cells.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UIFrameWork;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests run one at a time, because Game.cs disables parallelization for the assembly. This matters
/// because each test resets shared statics through Game.Start.
/// </summary>
public class FrameworkTests
{
    [Fact]
    public void LoadingScreenClimbsToFullAndAsksForTheSignInScreen()
    {
        // With loading: true, Game.Start boots through Boot.Start, so the loading screen runs its
        // own sequence; without it, only the UI root is created.
        Game.Start(loading: true);
        Assert.True(Game.Active("LoadingUI"));
        // After 0.2 s of simulated time the bar must be partway, so a bar that jumps straight to
        // 100% or never moves fails the range check.
        Game.Run(0.2f);
        // TrimEnd('%') strips the sign so the number parses, e.g. "37%" gives 37.
        int early = int.Parse(Game.Text("LoadingUI/loading/Num").TrimEnd('%'));
        Assert.InRange(early, 1, 99);
        // This brings the total to 1.7 s, which is long enough for loading to finish, fill the
        // resources and section list, and switch screens.
        Game.Run(1.5f);
        Assert.Equal("100%", Game.Text("LoadingUI/loading/Num"));
        Assert.NotNull(ResourcesMgr.GetInstance().MusicAb);
        Assert.NotNull(ResourcesMgr.GetInstance().LiHuiBig);
        Assert.NotEmpty(Global_Data.Instance.SectionList);
        Assert.True(Game.Active("LoginUI"));
        Assert.False(Game.Active("LoadingUI"));
        // Engine.Errors must be empty; if not, the failure message lists the errors one per line.
        Game.NoErrors();
    }

    [Fact]
    public void LoadingScreenGoesOnToSignInWhenABundleIsMissing()
    {
        string assets = Engine.StreamingAssetsPath;
        // The "N" GUID format gives a unique folder name, so runs and tests never share a copy.
        string copy = Path.Combine(Path.GetTempPath(), "gametest-assets-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(copy);
        // GetFiles lists only the top level, so every top-level file except the lihuibig bundle is
        // copied.
        foreach (string f in Directory.GetFiles(assets))
            if (Path.GetFileName(f) != "lihuibig")
                File.Copy(f, Path.Combine(copy, Path.GetFileName(f)));
        try
        {
            // From here on the loader reads from the copy, where that one bundle is missing.
            Engine.StreamingAssetsPath = copy;
            Game.Start(loading: true);
            Game.Run(3f);
            // The missing bundle is reported in the log, yet loading carries on: the music bundle
            // still loads, the missing one stays null, and sign-in is reached.
            Assert.Contains(Game.Logs, l => l.Contains("没有资源"));
            Assert.NotNull(ResourcesMgr.GetInstance().MusicAb);
            Assert.Null(ResourcesMgr.GetInstance().LiHuiBig);
            Assert.True(Game.Active("LoginUI"));
        }
        finally
        {
            // The path is restored before the copy is deleted, so nothing later reads from a
            // folder that is gone.
            Engine.StreamingAssetsPath = assets;
            Directory.Delete(copy, true);
        }
    }

    [Fact]
    public void ScreensAreBuiltOnceAndTheAsyncOpenCallsBackNextFrame()
    {
        // Without loading, only the root exists, so screens are shown by hand here.
        Game.Start();
        UIManager.instance.ShowUI("LoadingUI");
        GameObject loading = Game.Find("LoadingUI");
        var shown = new List<string>();
        // The callback receives the opened screen's name, and the test records it in shown.
        UIManager.instance.ShowUIasy("Tips", s => shown.Add(s), "LoadingUI");
        // Nothing arrives during the call itself; the callback is deferred until frames run.
        Assert.Empty(shown);
        // 0.1 s spans at least one frame, long enough for the deferred open.
        Game.Run(0.1f);
        Assert.Equal(new[] { "Tips" }, shown);
        // Another Normal screen hid the loading screen; showing it again reuses the same object.
        Assert.False(loading.activeSelf);
        UIManager.instance.ShowUI("LoadingUI");
        Assert.True(loading.activeSelf);
        Assert.Same(loading, Game.Find("LoadingUI"));
        // A reshown screen becomes the last sibling so it draws on top; with three children under
        // the parent, its index must be 2.
        Assert.Equal(loading.transform.parent.childCount - 1, loading.transform.GetSiblingIndex());

        // An unknown name is logged and its callback never fires, so shown still holds only "Tips"
        // at the Single check.
        UIManager.instance.ShowUIasy("NoSuchScreen", s => shown.Add(s), "LoadingUI");
        Game.Run(0.1f);
        Assert.Contains("UIManager: no view named NoSuchScreen", Game.Logs);
        Assert.Single(shown);
    }

    [Fact]
    public void EventCenterDeliversToEachListenerUntilRemoved()
    {
        Game.Start();
        var got = new List<string>();
        // Listener a records both arguments, so the expected string pins down their order: first
        // parameter, then the second after "<".
        CallBack<string, string> a = (p, f) => got.Add("a:" + p + "<" + f);
        CallBack<string, string> b = (p, f) => got.Add("b:" + p);
        EventCenter.AddListener(eEventType.ON_UPDATE, a);
        EventCenter.AddListener(eEventType.ON_UPDATE, b);
        // Both listeners receive this broadcast, in the order they were added.
        EventCenter.Broadcast(eEventType.ON_UPDATE, "Main_Panel", "Mine_Panel");
        // Only a is removed, so the next broadcast reaches b alone, giving three entries in all.
        EventCenter.RemoveListener(eEventType.ON_UPDATE, a);
        EventCenter.Broadcast(eEventType.ON_UPDATE, "X", "Y");
        Assert.Equal(new[] { "a:Main_Panel<Mine_Panel", "b:Main_Panel", "b:X" }, got);
        // A listener of another signature is refused; a broadcast with no listener does nothing.
        Assert.ThrowsAny<System.Exception>(() => EventCenter.AddListener<int>(eEventType.ON_UPDATE, i => { }));
        // Game.Start emptied the event table, so ON_MINE has no listener and this call must simply
        // return.
        EventCenter.Broadcast(eEventType.ON_MINE, 1);
    }

    [Fact]
    public void ConfigTablesAreFoundByIdAndAsAList()
    {
        // No Game.Start here; the config lookups are tested without a running game.
        var sections = GameConfigDataBase.GetConfigDatas<SectionConfig>();
        Assert.True(sections.Count >= 2);
        // Using the second row, looked up by its Id as a string, shows the lookup matches by id
        // and does not just return the first row.
        SectionConfig second = GameConfigDataBase.GetConfigData<SectionConfig>(sections[1].Id.ToString());
        Assert.Equal(sections[1].Name, second.Name);
        Assert.Equal(sections[1].ChapterId, second.ChapterId);
        // An id absent from the table yields null rather than an exception.
        Assert.Null(GameConfigDataBase.GetConfigData<SectionConfig>("999999"));
        Assert.NotNull(GameConfigDataBase.GetConfigDataOneById<LieZhuanSoldierConfig>("310100508"));
        // GetValue reads a field by its name, so it must agree with the typed property.
        Assert.Equal(second.Name, second.GetValue("Name").ToString());
        // Each call hands out a new list, so a caller's FindAll or Clear cannot change the table.
        sections.Clear();
        // Clearing the returned list leaves the table untouched; a fresh call still returns rows.
        Assert.NotEmpty(GameConfigDataBase.GetConfigDatas<SectionConfig>());
    }

    [Fact]
    public void ExcelWorkbookSheetsBecomeTheCsvTablesTheConfigsRead()
    {
        // A unique temp folder that doubles as the streaming-assets path, so the CSV written into
        // it can be read back.
        string dir = Path.Combine(Path.GetTempPath(), "gametest-xlsx-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string assets = Engine.StreamingAssetsPath;
        try
        {
            Engine.StreamingAssetsPath = dir;
            string book = Path.Combine(dir, "book.xlsx");
            // A header row plus one data row; the Info cell holds a comma and quotes to exercise
            // CSV quoting.
            WriteWorkbook(book, "SheetTest", new[] { new[] { "Id", "Name", "Info" }, new[] { "7", "關羽", "a,b \"c\"" } });
            new Excel.ExcelUtility(book).ConvertToCSV(Encoding.UTF8);
            string csv = File.ReadAllText(Path.Combine(dir, "SheetTest.csv"));
            // The comma forces quoting and the inner quotes are doubled, so a,b "c" becomes "a,b
            // ""c""". CRLF is normalized and the trailing newline trimmed, so either line-ending
            // style passes.
            Assert.Equal("Id,Name,Info\n7,關羽,\"a,b \"\"c\"\"\"", csv.Replace("\r\n", "\n").TrimEnd('\n'));
        }
        finally
        {
            Engine.StreamingAssetsPath = assets;
            Directory.Delete(dir, true);
        }
    }

    /// <summary>A minimal xlsx: one sheet of inline strings.</summary>
    static void WriteWorkbook(string path, string sheet, string[][] rows)
    {
        // The using declaration disposes the archive when the method ends, which writes the zip's
        // central directory.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // Each call adds one part of the package as one entry.
        void Add(string name, string xml)
        {
            // Disposing the writer flushes and closes the entry stream before the next entry is
            // created. In Create mode, ZipArchive allows only one open entry at a time.
            using var w = new StreamWriter(zip.CreateEntry(name).Open());
            w.Write(xml);
        }
        // Content types: defaults for the rels and xml parts, plus overrides that mark the
        // workbook and sheet parts.
        Add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
        // The package-level relationship that points at the workbook.
        Add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
        // The sheet name given here is the name the converter gives the CSV file, as the test's
        // read of SheetTest.csv shows.
        Add("xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
        // Maps rId1 in the workbook to the one worksheet part.
        Add("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
        for (int r = 0; r < rows.Length; r++)
        {
            // Row numbers in cell references are 1-based.
            sb.Append("<row r=\"").Append(r + 1).Append("\">");
            // The column letter is 'A' + c, so it works only up to 26 columns; c = 2 in row 2
            // gives C2. Text is stored inline and escaped with SecurityElement.Escape, so quotes
            // and angle brackets survive as entities.
            for (int c = 0; c < rows[r].Length; c++)
                sb.Append("<c r=\"").Append((char)('A' + c)).Append(r + 1).Append("\" t=\"inlineStr\"><is><t>")
                  .Append(System.Security.SecurityElement.Escape(rows[r][c])).Append("</t></is></c>");
            sb.Append("</row>");
        }
        // Closes the sheet data and writes the worksheet part last.
        Add("xl/worksheets/sheet1.xml", sb.Append("</sheetData></worksheet>").ToString());
    }
}
