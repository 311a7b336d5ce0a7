/*
 * Places two copies of a named power prefab. One sits under Icon in its own colours and one under
 * GreyIcon, tinted with a fixed colour, so both looks of the icon exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerImageManager : MonoBehaviour
{
	public void SwitchImage(string prefab)
	{
		var iconParent = transform.Find("Icon");

		var greyIconParent = transform.Find("GreyIcon");

		PrefabManager.Instantiate<GameObject>($"Prefabs/DragonPowers/{prefab}", iconParent);
		PrefabManager.Instantiate<GameObject>($"Prefabs/DragonPowers/{prefab}", greyIconParent);

		var images = greyIconParent.GetComponentsInChildren<Image>();
		foreach (var image in images)
		{
			image.color = CustomColorUtility.Parse("545454FF");
		}
	}
}
