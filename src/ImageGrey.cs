/*
 * Switches an Image between a greyscale material and the default UI material, both created at
 * Awake, and destroys them when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageGrey : MonoBehaviour
{
    public Material mat1;

    public Material mat2;

    public Image myImage;


    private void Awake()
    {
        mat1 = new Material(Shader.Find("UI/ImageGreyShader"));
        mat2 = new Material(Shader.Find("UI/Default"));
        myImage = transform.GetComponent<Image>();
        // The image starts grey; Bright must be called to show normal colors.
        myImage.material = mat1;
    }

    public void Grey()
    {
        //变灰
        myImage.material = mat1;
    }

    public void Bright()
    {
        myImage.material = mat2;
    }

    private void OnDestroy()
    {
        if (mat1 != null)
        {
            Destroy(mat1);
        }
        if (mat2 != null)
        {
            Destroy(mat2);
        }
        if (myImage.material != null)
        {
            Destroy(myImage.material);
        }
    }
}
