/*
 * Performs the same edge and corner snapping as the Anchor component, but for any Transform passed
 * in and without being a MonoBehaviour. The constructor captures the entity's position and
 * box-collider half-extents once. Each Anchor call recomputes the target from those captured
 * values and the main camera's current viewport, so calling it again picks up a changed view.
 * Unlike the component, it has no z override.
 */
using UnityEngine;

public class AnchorHelper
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

	private AnchorPoints anchorPoint;
	
	private float paddingTop = 0;
	private float paddingRight;
	private float paddingBottom = 0;
	private float paddingLeft = 0;
	private bool useWorldColliderSize = false;
	
	private Vector3 pos;
	private Vector3 posOriginal;	// origional position of the collider, so it doesnt matter where the anchor is placed
	private BoxCollider boxCollider;
	private float collSizeX;
	private float collSizeY;

	private Transform entity;

	/// <summary>
	/// Padding is in world units and is applied inward from the chosen edge; worldSpace scales the
	/// collider half-size by the entity's lossyScale.
	/// </summary>
	public AnchorHelper(Transform ent , AnchorPoints ap, float pTop = 0f, float pRight = 0f, float pBottom = 0f, float pLeft = 0f, bool worldSpace = false)
	{
		entity = ent;
		anchorPoint = ap;
		paddingTop = pTop;
		paddingRight = pRight;
		paddingBottom = pBottom;
		paddingLeft = pLeft;
		useWorldColliderSize = worldSpace;

		if(entity == null)
		{
			D.Err("Missing entity ref");
		}

		// Captured before any anchoring, so repeated Anchor calls start from the same base instead
		// of compounding.
		posOriginal = entity.position;
		boxCollider = entity.GetComponent<Collider>() as BoxCollider;
		
		if(boxCollider == null)
		{
			D.Err("Entity does not have a Box Collider");
		}

		collSizeX = boxCollider.size.x * 0.5f;
		collSizeY = boxCollider.size.y * 0.5f;
		
		if(useWorldColliderSize)
		{
			collSizeX *= entity.lossyScale.x;
			collSizeY *= entity.lossyScale.y;
		}
	}
	public void Anchor()
	{	
		// Example: for TopRight with a collider half-size of 1 and paddingRight 0.5, a right view
		// edge at x=10 places the entity at x=8.5.
		pos = posOriginal;
		
		switch(anchorPoint)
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
		
		entity.position = pos;
	}
	private Vector3 ToWorldPoint(float x, float y)
	{
		// Uses the entity's current depth, so the edge point lands in the plane the entity already
		// occupies.
		float dist = Camera.main.transform.InverseTransformPoint(entity.position).z;
		return Camera.main.ViewportToWorldPoint(new Vector3(x, y, dist));
	}
}
