using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Quality Manager, that tweaks the Performance-level (Quality Settings)according to the Page that is active
/// </summary>
public class QualityManager : MonoBehaviour {
	/// <summary>
	/// Quality level indices refer to the entries in the project's Quality Settings list, so level
	/// 2 has to exist.
	/// </summary>
	void Awake() {
		switch (DeviceProperties.devicePerformance) {
			case DevicePerformance.High:
				//highres + 4x Anti Aliasing
				QualitySettings.SetQualityLevel(2, true);
				QualitySettings.antiAliasing = 4;
				break;
			case DevicePerformance.Mid:
				//highres + 2x Anti Aliasing
				QualitySettings.SetQualityLevel(2, true);
				QualitySettings.antiAliasing = 2;
				break;
			case DevicePerformance.Low:
				//lowres + 2x Anti Aliasing
				QualitySettings.SetQualityLevel(1, true);
				QualitySettings.antiAliasing = 2;
				break;
		}
		GUI_Handler.OnPageCounterChanged += ChangePageCounter;
	}

	void ChangePageCounter(int pageCount) {
			pageCounter = pageCount;
			DecideQuality();
	} 

	void DecideQuality() {

		// Any page counter above 1 turns anti-aliasing off; since the next test covers everything
		// below 2, the final branch can never run.
		if (pageCounter > 1)	{

			//no Anti Aliasing
			QualitySettings.antiAliasing = 0;

		}else if(pageCounter < 2) {

			//better graphics
			SetQualityUp();

		} else {
			//worse graphics
			SetQualityDown();
		}
	}
	
	static public void SetQualityUp() {
	}

	static public void SetQualityDown() {
	}

	private int pageCounter;
}
