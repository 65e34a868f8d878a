/*
 * Turns an empty plot into a Building. A click disables the plot's collider and opens the
 * choose-building panel at the plot plus menuOffsetPosition, with this plot as the panel's target.
 * ChosenBuilding spends the type's new price unless the build is automatic. It then spawns the
 * Building prefab in the plot's place, hands over the plot's settings and collider size, hides the
 * plot, and repoints the neighbours at the building. SetAvailable reverses the swap when the
 * building goes, and PanelCloseComplete re-enables the collider once the panel has closed.
 */
using UnityEngine;
using System.Collections.Generic;

// A plot to build on: "New X" gives the building "X" of the type the player picks in the choose building panel.
public class NewBuilding : MonoBehaviour {

	/// <summary>
	/// Plot names must begin with this prefix; the building's name is whatever follows it.
	/// </summary>
	private const string PLOT_PREFIX = "New ";

	public static bool isInTutorialMode;

	public bool isAvailable = true;
	public BUILDING_TYPE[] buildings;
	public Vector2 menuOffsetPosition;
	public Vector2 signPosition = new Vector2(70, -146);
	public List<GameObject> neighbours = new List<GameObject>();

	private NewBuildingTints _tint;
	private Collider _collider;
	private ChooseBuildingPanel _panel;

	void Awake () {
		_tint = GetComponent<NewBuildingTints>();
		_collider = transform.FindChild("Collider").GetComponent<Collider>();
	}

	public void ChosenBuilding (BUILDING_TYPE type, bool isAuto) {
		// If the money cannot be spent, the panel's buttons are re-enabled and nothing is built.
		// Automatic builds skip the cost entirely.
		if (!isAuto && !MonoSingleton<MoneyManager>.instance.Spend(MonoSingleton<BuildingConfig>.instance.GetVariables(type).engine.newPrice)) {
			_panel.EnableButtons();
			return;
		}
		if (_panel)
			_panel.Close();

		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Building"));
		go.transform.parent = transform.parent;
		go.transform.localPosition = transform.localPosition;

		Building building = go.GetComponent<Building>();
		// For example, "New School" gives a building named "School".
		building.name = name.Substring(PLOT_PREFIX.Length);
		building.buildingType = type;
		building.menuOffsetPosition = menuOffsetPosition;
		building.signPosition = signPosition;
		building.newBuilding = this;
		building.isInTutorialMode = isInTutorialMode;
		// The building takes the plot's click area.
		building.transform.FindChild("Collider").GetComponent<BoxCollider>().size = transform.FindChild("Collider").GetComponent<BoxCollider>().size;
		go.SetActive(true);

		isAvailable = false;
		gameObject.SetActive(false);
		// The neighbours are swapped before the list is handed over. The building then holds the
		// same List object as the plot, not a copy of it.
		UpdateNeighbours(building);
		building.neighbours = neighbours;
		building.Build();

		if (isInTutorialMode) {
			// the tutorial's building wears down in its first days, for the maintenance step
			building.SetDeterioratePercent(0.1f, 40);
			MonoSingleton<BuildingManager>.instance.SetNewBusinessDistrict(building);
		}
		MonoSingleton<BuildingManager>.instance.ReleaseNewPlots(this);
	}

	// The neighbours get the building next to them instead of this plot
	public void UpdateNeighbours (Building building) {
		SwapNeighbour(gameObject, building.gameObject);
	}

	// The building is deleted: the plot is back, for the neighbours too
	public void SetAvailable (Building building) {
		isAvailable = true;
		gameObject.SetActive(true);
		SwapNeighbour(building.gameObject, gameObject);
	}

	public void PanelCloseComplete () {
		_panel.Destroy();
		_panel = null;

		_collider.enabled = true;
		_tint.SetSelected(false);
	}

	private void BuildingClick () {
		// The collider stays off while the panel is open; PanelCloseComplete turns it back on.
		_collider.enabled = false;

		Vector3 pos = transform.position;
		pos.x += menuOffsetPosition.x;
		pos.y += menuOffsetPosition.y;
		_panel = MonoSingleton<GuiManager>.instance.CreateChooseBuildingPanel(pos);
		_panel.target = this;
		_panel.SetPositionOffset(menuOffsetPosition);
		_panel.Init(buildings);

		_tint.SetSelected(true);

		if (isInTutorialMode) {
			_panel.HideCloseButton();
			MonoSingleton<IncidentManager>.instance.TriggerIncident("TUT_STP_12");
		}
	}

	private void SwapNeighbour (GameObject from, GameObject to) {
		foreach (GameObject neighbour in neighbours) {
			NewBuilding plot = neighbour.GetComponent<NewBuilding>();
			// A neighbour with a NewBuilding component counts as a plot; any other neighbour must
			// carry a Building. Only entries found in the list are replaced, since an index of -1
			// means "not listed".
			List<GameObject> list = (plot != null) ? plot.neighbours : neighbour.GetComponent<Building>().neighbours;
			int index = list.IndexOf(from);
			if (index != -1)
				list[index] = to;
		}
	}
}
