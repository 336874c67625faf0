/*
 * Drives a demo showcase: each frame only the set at currentSet stays active, the arrow keys step
 * this object sideways and between sets, and Space starts or stops all bow animations together.
 */
using UnityEngine;

public class LPA_Copper_Demo_Controller : MonoBehaviour
{

	public GameObject[] sets;
	public Animation[] bows;
	int currentSet = 0;
	bool isAnimating = false;
    void Update()
    {
		// Every non-current set is deactivated each frame, so a set switched on elsewhere is
		// turned off again on the next Update.
		for (int i = 0; i < sets.Length; i++)
		{
			if (i != currentSet)
			{
				sets[i].SetActive(false);
			}
			else
			{
				sets[i].SetActive(true);
			}
		}
		// Left moves 2 units only while x > -6: from x = -4 one press reaches -6 and later presses
		// are ignored. Right works the same way, up to 8.
		if (transform.position.x > -6)
		{
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				transform.position = new Vector3(transform.position.x - 2, transform.position.y, transform.position.z);
			}
		}
		if (transform.position.x < 8)
		{
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				transform.position = new Vector3(transform.position.x + 2, transform.position.y, transform.position.z);
			}
		}
		if (currentSet < sets.Length-1)
		{
			// Changing set also shifts the object 5 units on y, down for the next set and up for
			// the previous one, so the position follows the chosen set.
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				currentSet++;
				transform.position = new Vector3(transform.position.x, transform.position.y - 5, transform.position.z);
			}
		}
		if (currentSet > 0)
		{
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				currentSet--;
				transform.position = new Vector3(transform.position.x, transform.position.y + 5, transform.position.z);
			}
		}
		// The else-if means a single Space press either plays every bow or stops every bow, never
		// both.
		if (isAnimating == false && Input.GetKeyDown(KeyCode.Space))
		{
			isAnimating = true;
			foreach (Animation anim in bows)
			{
				anim.Play();
			}
		}
		else if (isAnimating == true && Input.GetKeyDown(KeyCode.Space))
		{
			isAnimating = false;
            foreach (Animation anim in bows)
            {
                anim.Stop();
            }
        }
	}
}
