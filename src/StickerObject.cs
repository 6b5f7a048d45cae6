/*
 * Fills one sticker slot: Set removes whatever sticker was under _stikerPlace, then shows either a
 * plain sprite with a caption or an animated sticker prefab.
 */
using UnityEngine;


	public class StickerObject : MonoBehaviour
	{
		[SerializeField]
		private UISprite pic;
		
		[SerializeField]
		private UILabel label;
		
		[SerializeField]
		private GameObject _stikerPlace;

		public void Set(string text, string picName)
		{
			DestoryAllStickerObject();

			// Names containing an upper-case "N" are animated prefabs, so the sprite and caption
			// are cleared.
			if (!picName.Contains("N"))
			{
				pic.spriteName = picName;
				label.text = text;
			}
			else
			{
				pic.spriteName = "";
				label.text = "";

				var goSticker = StickerManager.Instance.GetNewStickerObject(picName);
				var go =  NGUITools.AddChild(_stikerPlace, goSticker.gameObject);
				// Instantiating runs the copy's OnEnable, which switches animation and sound off,
				// so they are switched back on here.
				go.GetComponent<NewStickerObject>().ActiveSoundAndAnimation();
			}
		}

		public void DestoryAllStickerObject()
		{
			if (_stikerPlace.transform.childCount > 0)
			{
				for (var i = 0; i < _stikerPlace.transform.childCount; i++)
				{
					Destroy(_stikerPlace.transform.GetChild(i).gameObject);
				}
			}
		}
	}
