/*
 * On devices whose model name contains "iPhone", moves the rect down by nudgeDownBy once at start
 * when the screen is tall and narrow.
 */
using UnityEngine;

public class iPhoneXRes : MonoBehaviour {

 
	//設定元件
	[SerializeField]private RectTransform rect;
	[SerializeField]private float nudgeDownBy;
 
	void Start()
	{
		//判斷機型
		if(SystemInfo.deviceModel.Contains("iPhone"))
		{
			// A 1125×2436 portrait screen gives about 0.46 and is shifted, while 750×1334 gives
			// about 0.56 and is not.
			float ScreenRes = (float)Screen.width / (float)Screen.height;
 
			//判斷螢幕是否是直式且為iPhone X的解析度
			if(ScreenRes <= 0.5)
			{
				//重新定位
				Vector2 loc = rect.anchoredPosition;
				loc.y -= nudgeDownBy;
				rect.anchoredPosition = loc;
			}
		}
	}
}
