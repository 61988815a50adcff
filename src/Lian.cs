/*
 * Scrolls the texture on two images each frame, and on Boom hides them and throws four physics
 * pieces outward with random spin, destroying the object three seconds later. Awake must cache the
 * children before Boom or Update run.
 */
using UnityEngine;
using UnityEngine.UI;
public class Lian : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake from the first four children of the third child.
    /// </summary>
    Rigidbody2D[] boom = new Rigidbody2D[4];
    
    RawImage L;
    RawImage R;
    float LRMove;
    void Awake()
    {
        L = transform.GetChild(0).GetComponent<RawImage>();
        R = transform.GetChild(1).GetComponent<RawImage>();
        for (int i=0;i<4;i++){
            boom[i] = transform.GetChild(2).GetChild(i).GetComponent<Rigidbody2D>();
        }
    }

    void Start()
    {
        
    }
    
    public void Boom()
    {
        L.gameObject.SetActive(false);
        R.gameObject.SetActive(false);
        for (int i=0;i<4;i++){
            boom[i].gameObject.SetActive(true);
            boom[i].transform.eulerAngles=new Vector3(0,0,Random.Range(0,360));
            // The force is relative, so the random rotation above sets its direction.
            boom[i].AddRelativeForce(new Vector2(Random.Range(-10f,10f),Random.Range(250,500)),ForceMode2D.Impulse);
        }
        Destroy(gameObject,3);
    }
    // Update is called once per frame
    void Update()
    {
        // The offset drops by 0.4 UV units per second, scrolling both images together.
        LRMove -= Time.deltaTime * 0.4f;
        L.uvRect = new Rect(LRMove, 0, 1, 1);
        R.uvRect = L.uvRect;
    }
}
