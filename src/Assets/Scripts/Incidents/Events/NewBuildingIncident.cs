/*
 * Replaces the #type# placeholder in an incident's title and body with the lowercased building
 * panel name. It writes both back into the node, then opens the popup through the base event.
 */
using UnityEngine;


public class NewBuildingIncident : IncidentEvent 
{
	public NewBuildingIncident(BUILDING_TYPE type)
	{
		_bldType = type;
	}

	private const string BUILDING_NAME_REPLACE = "#type#";

	private BUILDING_TYPE _bldType;

	public override void Init(XMLNode node)
	{
		string title = node.GetValue("title._text");
		string body = node.GetValue("body._text");

		string bType = MonoSingleton<GuiTextManager>.instance.GetBuildingPanelType(_bldType.ToString()).ToLower();

		title = title.Replace(BUILDING_NAME_REPLACE, bType);
		body = body.Replace(BUILDING_NAME_REPLACE, bType);

		node.SetTextValue("title", title);
		node.SetTextValue("body", body);

		base.Init(node);
	}
}
