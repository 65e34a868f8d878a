/*
 * Scrolls the first tab's content with a slider. The content height is read from the z scale of a
 * "Size" marker, which is then hidden.
 */
using UnityEngine;

public class ScrollPage : MonoBehaviour {

    private Transform _contentTab1;

    private Slider _slider;

    private Transform _currentTabTarget;

    private float _currentTabHeight;
    private float _tab1ContentHeight = 0;
    private float _tab2ContentHeight = 0;
    private float _tab3ContentHeight = 0;

    private float _totalContentHeight = 1160;

    // Use this for initialization
    void Start ()
    {
        _contentTab1 = transform.Find("Scroll Content/Content Tab 1");
        _contentTab1.GetComponent<Tab>().Init();
        Transform sizeTrans = _contentTab1.Find("Size");
        _tab1ContentHeight = sizeTrans.localScale.z;
        sizeTrans.gameObject.SetActive(false);

        _slider = transform.Find("Slider").GetComponent<Slider>();
        _slider.Setup(100f);

        _currentTabTarget = _contentTab1;
        _currentTabHeight = _tab1ContentHeight;
    }

    public void UpdateSlider(float perc)
    {
        // Moves the content by perc times the amount its height exceeds 1160 units. For example, a
        // height of 2000 with perc 0.5 gives y = 840 * 0.5 = 420.
        float range = _currentTabHeight - _totalContentHeight;
        Vector3 pos = _currentTabTarget.localPosition;
        pos.y = range * perc;
        _currentTabTarget.localPosition = pos;
    }
}
