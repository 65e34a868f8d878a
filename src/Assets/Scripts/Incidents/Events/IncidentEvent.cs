/*
 * Opens a popup named by the node's type text and passes the node along.
 */
using UnityEngine;

public class IncidentEvent 
{
	public IncidentEvent()
	{

	}

	public virtual void Init(XMLNode node)
	{
		string type = node.GetValue("type._text");
		MonoSingleton<GuiManager>.instance.OpenPopup(type, node, false, -1f);
	}
}
