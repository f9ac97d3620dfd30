/*
 * Sets a fixed starting rotation. When updateEveryFrame is on, it also turns the assigned Canvas
 * toward the camera tagged MainCamera on every frame.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using CALDEZO;

public class FaceCamera : MonoBehaviour 
{
	private Camera playerCamera;
	[SerializeField]
	private GameObject Canvas;
	[SerializeField]
	private Vector3 initialRotation = new Vector3(-28, 141, 0);
	[SerializeField]
	private bool updateEveryFrame;

	void Start()
	{
		// The camera is looked up by tag once, at Start.
		playerCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

		transform.rotation = Quaternion.Euler(initialRotation);

		// The EveryUpdate subscription ends when this object is destroyed.
		if(updateEveryFrame)
			Observable.EveryUpdate().TakeUntilDestroy(gameObject).Subscribe(_ =>
			{
				Canvas.transform.LookAt(playerCamera.transform);
			});
	}
}
