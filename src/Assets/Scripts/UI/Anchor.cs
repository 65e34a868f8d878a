/*
 * Snaps this object to an edge or corner of the main camera's view at Start, inset by half its box
 * collider and the matching padding. Awake records the start position and the collider
 * half-extents. Any axis the chosen edge doesn't set keeps its start value.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Anchor : MonoBehaviour
{
	public enum AnchorPoints
	{
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		BottomLeft,
		Left,
		TopLeft
	}

	public AnchorPoints AnchorPoint;

	public float paddingTop = 0;
	public float paddingRight = 0;
	public float paddingBottom = 0;
	public float paddingLeft = 0;
	public bool useWorldColliderSize = false;

	private Vector3 pos;
	private Vector3 posOriginal;	// origional position of the collider, so it doesnt matter where the anchor is placed
	private BoxCollider boxCollider;
	private float collSizeX;
	private float collSizeY;

	public float zPos = 0; //Used to replace the objects z pos, incase the UI code modifies it after the anchoring

	void Awake()
	{
		posOriginal = transform.position;
		// The cast needs the Collider found here to be a BoxCollider.
		boxCollider = (BoxCollider)GetComponent<Collider>();

		collSizeX = boxCollider.size.x * 0.5f;
		collSizeY = boxCollider.size.y * 0.5f;

		// Collider size is in local units, so scaling by lossyScale turns the half-extents into
		// world units; for example, size 2 at scale 3 gives an inset of 3.
		if(useWorldColliderSize)
		{
			collSizeX *= transform.lossyScale.x;
			collSizeY *= transform.lossyScale.y;
		}
	}
	void Start()
	{	
		SetPosition();
	}


	private void SetPosition()
	{
		pos = posOriginal;
		
		// Only z of posOriginal changes here, and every case below takes z from posOriginal, so a
		// nonzero zPos becomes the final z; zero keeps the original.
		if(zPos != 0)
			posOriginal.z = zPos;

		switch(AnchorPoint)
		{
		case AnchorPoints.Top:
			pos = ToWorldPoint(0.5f, 1);
			pos = new Vector3(posOriginal.x, pos.y - collSizeY - paddingTop, posOriginal.z);
			break;
			
		case AnchorPoints.TopRight:
			pos = ToWorldPoint(1, 1);
			pos = new Vector3(pos.x - collSizeX - paddingRight, pos.y - collSizeY - paddingTop, posOriginal.z);
			break;
			
		case AnchorPoints.Right:
			pos = ToWorldPoint(1, 0.5f);
			pos = new Vector3(pos.x - collSizeX - paddingRight, posOriginal.y, posOriginal.z);
			break;
			
		case AnchorPoints.BottomRight:
			pos = ToWorldPoint(1, 0);
			pos = new Vector3(pos.x - collSizeX - paddingRight, pos.y + collSizeY + paddingBottom, posOriginal.z);
			break;
			
		case AnchorPoints.Bottom:
			pos = ToWorldPoint(0.5f, 0);
			pos = new Vector3(posOriginal.x, pos.y + collSizeY + paddingBottom, posOriginal.z);
			break;
			
		case AnchorPoints.BottomLeft:
			pos = ToWorldPoint(0, 0);
			pos = new Vector3(pos.x + collSizeX + paddingLeft, pos.y + collSizeY + paddingBottom, posOriginal.z);
			break;
			
		case AnchorPoints.Left:
			pos = ToWorldPoint(0, 0.5f);
			pos = new Vector3(pos.x + collSizeX + paddingLeft, posOriginal.y, posOriginal.z);
			break;
			
		case AnchorPoints.TopLeft:
			pos = ToWorldPoint(0, 1);
			pos = new Vector3(pos.x + collSizeX + paddingLeft, pos.y - collSizeY - paddingTop, posOriginal.z);
			break;
		}
		
		transform.position = pos;
	}

	private Vector3 ToWorldPoint(float x, float y)
	{
	    // The viewport point is taken at the object's depth from the camera, so the world point
	    // lies in the object's own plane.
	    float dist = Camera.main.transform.InverseTransformPoint(transform.position).z;
	    return Camera.main.ViewportToWorldPoint(new Vector3(x, y, dist));
	}
}
