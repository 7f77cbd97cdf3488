/*
 * Data record for one navigation menu entry: its parent id, per-language headers, image path and
 * version, folder order and 3D-model flag.
 */
using UnityEngine;

public class NavigationMenuObject  {
	public int navigation_ID;
	
	public int navparent_ID = -1;
	
	public string menu_item = string.Empty;
	
	public string image_path = string.Empty;
	public int image_version;
	
	public string header_de = string.Empty;
	
	public string header_fr = string.Empty;
	
	public string header_it = string.Empty;
	
	public string header_en = string.Empty;
	
	public int folderOrder;
	
	public bool has3D_modell = false;
		
	
	
	
}
