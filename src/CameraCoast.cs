/*
 * On each enable, finds the parent's Animator and, if its second layer is named "Coast", sets that
 * layer's weight to coastAmount and restarts "CoastAnim" on it from time zero.
 */
using UnityEngine;

public class CameraCoast : MonoBehaviour 
{
	public float coastAmount;

	private Animator animator;
	private string coastLayer;
	
	void OnEnable()
	{
		this.animator = transform.parent.GetComponent<Animator>(); 
		if ( this.animator != null && this.animator.layerCount != 1 ) // has a coast layer
		{
			this.coastLayer = this.animator.GetLayerName( 1 );
			if ( this.animator != null && this.coastLayer == "Coast" )
			{
				this.animator.SetLayerWeight( 1, coastAmount );
				this.animator.Play( "CoastAnim", 1, 0.0f );
			}
		}		
	}
}
