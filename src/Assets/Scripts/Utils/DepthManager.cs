using UnityEngine;

public class DepthManager : MonoSingleton<DepthManager>
{
	public const int BIRD_DEPTH = -1300;

	public int maxDepth = -500;

	/// <summary>
	/// Buildings and nature get their depth once at start. Objects that move later use
	/// UpdateVehicleDepth or UpdateDepth.
	/// </summary>
	private void Start()
	{
		SetBuildingDepths();
		SetNatureElementsDepths();
	}

	public override void Init()
	{

	}

	public void SetBuildingDepths()
	{
		//loop through all the buildings in period1, period2, and period3
		Transform buildingObject = BuildingManager.instance.buildingObject.transform;
		
		foreach (Transform period in buildingObject) {
			foreach (Transform building in period) {
				building.localPosition = calculateDepth(building.localPosition);
			}
		}
	}

	public void SetNatureElementsDepths()
	{
		//loop through all the nature elements in each period
		Transform natureObject = NatureManager.instance.natureObject.transform;
		foreach (Transform period in natureObject) {
			foreach (Transform child in period) {
				child.localPosition = calculateDepth(child.localPosition);
			}
		}
	}

	public void UpdateVehicleDepth(Transform vehicle)
	{
		vehicle.localPosition = calculateDepth(vehicle.localPosition);
	}
	
	public Vector3 UpdateDepth(Vector3 vector)
	{
		return calculateDepth(vector);
	}
	
	public Vector4 UpdateDepth(Vector4 vector)
	{
		// Only z is replaced; w passes through unchanged.
		vector.z = calculateDepth(vector).z;
		return vector;
	}
	
	public Vector3 calculateDepth(Vector3 pos)
	{
		// Maps y from -768 (ratio 1) to 768 (ratio 0). With maxDepth -500, y 0 gives z -250. Above
		// 768 the product turns positive and is clamped to 0.
		float ratio = 1 - (pos.y + 768) / 1536;
		pos.z = Mathf.Min(0, ratio * maxDepth); // 0 is the max depth. Only the whole world will have this value
		return pos;
	}
}
