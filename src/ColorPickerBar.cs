/*
 * Draws one tinted button per color of the selected object's ColorPicker along the bottom edge;
 * clicking button i calls SetMaterial(i).
 */
using UnityEngine;

public class ColorPickerBar : MonoBehaviour {
	public GUISkin Gskin;
	public Texture2D whitebutton;
	public Texture2D black;
	static ColorPicker colorScript;
	static Color[] colorArray = new Color[0];

	public static void NewObject(GameObject obj){
		if(obj==null)
		{
			colorArray = new Color[0];
			return;
		}
		// colorScript is static, so one object's colors show at a time.
		colorScript = obj.GetComponent<ColorPicker>();
		if(colorScript!=null)
		colorArray = colorScript.GetColorList();
		else
		colorArray = new Color[0];
	}
	
	
	void OnGUI(){
		GUI.skin = Gskin;			
		for(int i =0; i<colorArray.Length; i++)
			{
				GUI.color = colorArray[i];
				// Buttons are 32 by 22 at x = 4 + 34i: button 2 starts at 72.
				if(GUI.Button(new Rect(4+(34*i), Screen.height -26,32,22),whitebutton))
				colorScript.SetMaterial(i);
			}
		
	}	
}
