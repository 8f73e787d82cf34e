/*
 * Moves the object each frame along a direction picked randomly at Start, optionally adding
 * gravity.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour
{
	public Vector3 baseDir = Vector3.zero;
	
	public Vector3 axis = Vector3.forward;
	
	public float speed = 30;
	
	public bool gravity = false;
	
	
	private Vector3 dir;
	
	
	
	void Start()
	{
		// Random angles serve as vector components and are normalized. Scaling by axis then
		// weights the components; with the default forward axis only z survives, and baseDir is
		// added afterwards.
		dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)).normalized;
		
		dir.Scale(axis);
		
		dir += baseDir;
	}
	
	
	void Update()
	{
		transform.Translate(dir * speed * Time.deltaTime);
		
		if(gravity) transform.Translate(Physics.gravity * Time.deltaTime);
	}
}
