// Stand-in for EasyTouch's ECamera: a camera that touches are picked through.
using UnityEngine;

public class ECamera
{
	public Camera camera;
	public bool guiCamera;

	public ECamera(Camera camera, bool guiCamera)
	{
		this.camera = camera;
		this.guiCamera = guiCamera;
	}
}
