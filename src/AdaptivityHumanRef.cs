/*
 * Attaches an AdaptivityHuman data item to a GameObject through a plain property.
 */
using UnityEngine;

public class AdaptivityHumanRef : MonoBehaviour
{
	private AdaptivityHuman adaptivityHuman;

	public AdaptivityHuman AdaptivityHuman
	{
		get
		{
			return adaptivityHuman;
		}
		set
		{
			adaptivityHuman = value;
		}
	}
}
