/*
 * Auto-scrolls the credits from top to bottom, loops back to the top, and goes back on Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credits : CMenu 
{
	public ScrollRect scrollable; 
	
	float startDelay = 0.01f;
	
	float scrollSpeed = 0.05f;
	
	float normalizedPosition = 1;
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			OnBack(); 

		if(normalizedPosition > 0)
		{
			// At 0.05 per second a full pass from 1 down to 0 takes 20 seconds, and reaching 0
			// resets the position to 1 on the next frame.
			normalizedPosition = Mathf.Clamp01(normalizedPosition - scrollSpeed * Time.deltaTime);
			scrollable.verticalNormalizedPosition = normalizedPosition;
		}
		else
		{
			normalizedPosition = 1; 
		}
	}
	
}
