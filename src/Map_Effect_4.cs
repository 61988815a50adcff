using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Map_Effect_4 : MonoBehaviour
{
	Image p1 ;
	void Awake()
	{
		p1 = this.transform.GetChild(0).GetComponent<Image>();
		// Fades to zero over two seconds and back, forever; a loop count of -1 means infinite.
		p1.DOFade(0,2).SetLoops(-1, LoopType.Yoyo);
	}

	// Update is called once per frame
	void Update()
	{

	}
}
