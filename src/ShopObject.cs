/*
 * Shop record that turns its per-language fields into display text and loads its images.
 * CreateTranslation picks name, zip, description and weekday labels for the used language, folds
 * address and phone into translatedShopZip, then calls ParseWeekTimes, which needs those labels.
 * LoadImage requests one bundle per device image name, ImageLoaded collects the textures, and
 * Destroy unsubscribes and unloads them. shopImage shows the download placeholder at first and the
 * error image if no texture arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopObject {
	public int shop_ID;	
	
	public string shop_name_de = string.Empty;
	public string shop_name_fr = string.Empty;
	public string shop_name_it = string.Empty;
	
	public string shop_adress1 = string.Empty;
	
	public string shop_adress2 = string.Empty;
	
	public string shop_zip_de = string.Empty;
	public string shop_zip_fr = string.Empty;
	public string shop_zip_it = string.Empty;
	
	public string shop_tel = string.Empty;
	
		
	public string shop_description_de = string.Empty;
	public string shop_description_fr = string.Empty;
	public string shop_description_it = string.Empty;
	
	public float shop_lat;
	public float shop_long;
	
	public string mo_from = string.Empty;
	public string mo_to = string.Empty;
	
	public string tu_from = string.Empty;
	public string tu_to = string.Empty;
	
	public string we_from = string.Empty;
	public string we_to = string.Empty;
	
	public string th_from = string.Empty;
	public string th_to = string.Empty;
	
	public string fr_from = string.Empty;
	public string fr_to = string.Empty;
	public string sa_from = string.Empty;
	public string sa_to = string.Empty;
	
	
	public string shopOpenDays;
	public string shopOpenTimes;
	
	/// <summary>
	/// Labels run Monday first; only the first six are read, since opening times cover Monday to
	/// Saturday.
	/// </summary>
	private string[] WeekDayDe = new string[]{"Mo", "Di", "Mi", "Do", "Fr", "Sa", "So" };
	private string[] WeekDayFr = new string[]{"Lu", "Ma", "Me", "Je", "Ve", "Sa", "Di"};
	private string[] WeekDayIt = new string[]{"Lu", "Ma", "Me", "Gi", "Ve", "Sa", "Do"};
	/// <summary>
	/// Set by CreateTranslation and read by ParseWeekTimes, so calling ParseWeekTimes before any
	/// translation throws on null.
	/// </summary>
	private string[] usedLanguageDay;
	
	public string shop_image_path = string.Empty;
	public int shop_image_version;
	
	public bool shop_activated;
	
	public string translatedShopName;
	public string translatedShopZip;
	public string translatedShopDescription;
	
	private Texture2D[] _shopImage;
	private List<Texture2D> _imagelist;
	
	/// <summary>
	/// An empty array, left after a load where no image succeeded, is replaced by a one-element
	/// array holding the error image.
	/// </summary>
	public Texture2D[] shopImage{
		get{
			if( _shopImage.Length > 0){
				return _shopImage;
			}else{
				_shopImage = new Texture2D[1];
				_shopImage[0] = DownloadManager.ErrorImage;
				return _shopImage;
			}
			
		}
	}
	private int loadedImageCounter = 0;
	
	private string[] requestedImagePaths;

	public ShopObject(){
		_shopImage = new Texture2D[1];
		_shopImage[0] = DownloadManager.DownloadImage;

		_imagelist = new List<Texture2D>();
	}
	
	/// <summary>
	/// Groups weekdays with identical hours in first-seen order; for example Mo–Fr at 9:00 - 18:00
	/// and Sa at 9:00 - 16:00 give days "Mo, Di, Mi, Do, Fr" and "Sa" beside those two times.
	/// </summary>
	public void ParseWeekTimes(){
		string[] openTimes = new string[]{mo_from + " - " + mo_to
										,tu_from + " - " + tu_to
										,we_from + " - " + we_to
										,th_from + " - " + th_to
										,fr_from + " - " + fr_to
										,sa_from + " - " + sa_to
										};
		
		List<string> days = new List<string>();
		List<string> times = new List<string>();
		
		for(int i=0; i<openTimes.Length; i++){
			bool found = false;
			// Linear search over the times seen so far; a match appends this day to that group's
			// label.
			for(int j=0; j<times.Count; j++){
				if(openTimes[i] == times[j]){
					found = true;
					days[j] = days[j] + ", " + usedLanguageDay[i];
					break;
				}
			}
			
			if(!found){
				Debug.Log("Add: " + usedLanguageDay[i]);
				days.Add(usedLanguageDay[i]);
				times.Add(openTimes[i]);
			}
		}
		
		// Days and times are built as parallel columns, and the leading newline in times lines
		// them up under the header.
		shopOpenDays = LanguageManager.GetString("openingTimes") + "\n";
		shopOpenTimes = "\n";
		
		for(int i = 0; i<days.Count; i++){
			shopOpenDays += days[i] + "\n";
			shopOpenTimes += times[i] + "\n";
		}
	}
	
	//First step in the hirarchical loading process => Chose the right strings for the system language
	public void CreateTranslation(){
		switch(LanguageManager.usedLanguage){
		case SystemLanguage.French:
			translatedShopName = shop_name_fr;
			translatedShopZip = shop_zip_fr;
			translatedShopDescription = shop_description_fr;
			usedLanguageDay = WeekDayFr;
			break;
		case SystemLanguage.Italian:
			translatedShopName = shop_name_it;
			translatedShopZip = shop_zip_it;
			translatedShopDescription = shop_description_it;
			usedLanguageDay = WeekDayIt;
			break;
		default:
			translatedShopName = shop_name_de;
			translatedShopZip = shop_zip_de;
			translatedShopDescription = shop_description_de;
			usedLanguageDay = WeekDayDe;
			break;
		}
		
		// Builds the address block: line one, optional line two, the language zip, then the phone
		// after a blank line; the result overwrites translatedShopZip.
		string adressString = shop_adress1 + "\n";
		if(shop_adress2 != string.Empty){
			adressString += shop_adress2 + "\n";
		}
		adressString += translatedShopZip;
		
		Debug.Log(shop_tel);
		if(shop_tel != string.Empty ){
			adressString += "\n\nTel: " + shop_tel;
		}
		
		translatedShopZip = adressString;
		
		ParseWeekTimes();
	}
	
	//Second Step in the loading process => load the images with the DownloadManager
	public void LoadImage(){
		// Subscribing first means a callback raised during a request still reaches ImageLoaded.
		DownloadManager.OnImageBundleLoaded += ImageLoaded;
		loadedImageCounter = 0;
		requestedImagePaths = new string[DeviceSpecificRescources.imageNames.Length];
		
		// Each path is stored before its request so ImageLoaded can match it; index 0 goes first,
		// the rest from the last index down to 1.
		requestedImagePaths[0] = shop_image_path + "/" + DeviceSpecificRescources.imageNames[0];
		DownloadManager.LoadImageBundle(requestedImagePaths[0], shop_image_version);
		
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>0; i--){
			requestedImagePaths[i] = shop_image_path + "/" + DeviceSpecificRescources.imageNames[i];

			DownloadManager.LoadImageBundle(requestedImagePaths[i] , shop_image_version);
		}
	}
	
	//Image loading finished handler
	public void ImageLoaded(string imagePath, bool successful){
		// A matched path is blanked so a repeated callback is not counted twice; failed images
		// count toward completion but add no texture.
		for(int i=0;i<requestedImagePaths.Length;i++){
			if(requestedImagePaths[i] == imagePath){
				requestedImagePaths[i] = string.Empty;
				loadedImageCounter++;
				if(successful){
					_imagelist.Add(DownloadManager.GetImageTexture(imagePath , this));
					_shopImage = _imagelist.ToArray();
				}
				break;
			}
		}
		
		// With three image names and one failure, the counter reaches 3, the listener is removed
		// and _shopImage holds two textures.
		if(loadedImageCounter >= requestedImagePaths.Length){
			DownloadManager.OnImageBundleLoaded -= ImageLoaded;
			// with none loaded the array empties, so the getter gives the error image
			_shopImage = _imagelist.ToArray();
		}
	}
	
	//Called to toogle the DownloadManager Listeners and deletes the memory in which the Images are stored
	public void Destroy(){
		// Unloads every image name, finished or not, passing this object as with GetImageTexture.
		DownloadManager.OnImageBundleLoaded -= ImageLoaded;
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>-1; i--){
			DownloadManager.UnloadImage(shop_image_path + "/" + DeviceSpecificRescources.imageNames[i] ,  this );
		}
	}
}
