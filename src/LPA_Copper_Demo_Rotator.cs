using UnityEngine;

public class LPA_Copper_Demo_Rotator : MonoBehaviour
{
    Vector3 rotateBy = new Vector3();
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Update scales this by deltaTime, so the object turns 60 degrees per second around y.
        rotateBy.y = 60;
    }

    // Update is called once per frame
    void Update()
    {
        this.gameObject.transform.Rotate(rotateBy * Time.deltaTime);
    }
}
