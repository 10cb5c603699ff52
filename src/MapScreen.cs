using UnityEngine;

/// <summary>
/// The map of the four locations. Main sets its buttons, locks, bars, labels and the season gauge.
/// </summary>
public class MapScreen : MonoBehaviour {
	
	public GameObject x2;
	public UITexture[] locationButtons;
	public UITexture[] locks;
	public UISlider[] lockOffProgressBars;
	public GameObject centrePanel;
	public UILabel energyLabel;
	public UILabel levelLabel;
	public UILabel cashLabel;
	public UISlider energyBar;
	public UISlider levelBar;
	public UISlider cashBar;
	public UISprite seasonProgressGauge;
	public UITexture background;
	
	// The location buttons pop in; the map itself keeps its scale, so popups parented to it keep theirs.
	public void AnimateIn () {
		SFX.instance.Woosh ();
		foreach (UITexture button in locationButtons) {
			iTween.ScaleFrom (button.gameObject, iTween.Hash ("scale", Vector3.one * 0.00001f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
		}
	}
}
