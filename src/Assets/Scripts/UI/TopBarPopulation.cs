/*
 * Writes the floored population plus a localized postfix into this object's text mesh. The static
 * UpdatePopulation forwards to the most recently awakened instance and does nothing before one
 * wakes or after it is destroyed.
 */
using UnityEngine;

public class TopBarPopulation : MonoBehaviour 
{
	const string POPULATION_FORMAT = "{0:# ##0;(# ##0);'0'}";

	private tk2dTextMesh _mesh;

	private void Awake()
	{
		_this = this;
		
		_mesh = GetComponent<tk2dTextMesh>();
	}

	private static TopBarPopulation _this;
	public static void UpdatePopulation(float population)
	{
		if(_this)
		{
			_this.SetPopulation(population);
		}
	}

	public void SetPopulation(float population)
	{
		string str = string.Format(POPULATION_FORMAT, Mathf.FloorToInt(population));
		str += " " + MonoSingleton<GuiTextManager>.instance.GetPopulationPostfix();
		_mesh.text = str;
	}

	private void OnDestroy()
	{
		_this = null;
	}
}
