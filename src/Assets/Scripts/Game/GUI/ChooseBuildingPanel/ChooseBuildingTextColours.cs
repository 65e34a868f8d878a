/*
 * Maps a building type to one of nine text colours set in the inspector, with both house types
 * sharing one colour.
 */
using UnityEngine;

public class ChooseBuildingTextColours : MonoBehaviour {

    public Color house;
    public Color hospital;
    public Color business;
    public Color policeFire;
    public Color stadium;
    public Color theatre;
    public Color environment;
    public Color nav;
    public Color school;

    public Color Get(BUILDING_TYPE typeCode) {
        // Types without a matching branch return this default Color, whose components are all
        // zero, so the result is fully transparent black.
        Color newColor = new Color();
        if (typeCode == BUILDING_TYPE.HOUSE || typeCode == BUILDING_TYPE.HOUSE_RECTANGLE)
        {
            newColor = house;
        }
		else if (typeCode == BUILDING_TYPE.BUSINESS)
		{
			newColor = business;
		}
		else if (typeCode == BUILDING_TYPE.CULTURE_STADIUM)
		{
			newColor = stadium;
		}
		else if (typeCode == BUILDING_TYPE.CULTURE_THEATRE)
		{
			newColor = theatre;
		}
		else if (typeCode == BUILDING_TYPE.RECYCLE)
		{
			newColor = environment;
		}
		else if (typeCode == BUILDING_TYPE.HOSPITAL)
		{
			newColor = hospital;
		}
		else if (typeCode == BUILDING_TYPE.NAV)
		{
			newColor = nav;
		}
		else if (typeCode == BUILDING_TYPE.FIRE_POLICE)
		{
			newColor = policeFire;
		}
		else if (typeCode == BUILDING_TYPE.SCHOOL)
		{
			newColor = school;
		}

        return newColor;
    }
}
