/*
 * Swaps the nested SignImage sprite to the success sprite for a green sign or the warning sprite
 * for a red one; other types or a missing child leave it unchanged.
 */
using UnityEngine;

public class SignSprite : MonoBehaviour
{
	public Sprite SuccessSprite;
	public Sprite WarningSprite;

	public void SetImage(BuildingSign.SignType type)
	{
        Transform representation = transform.FindDeepChild("SignImage");

		if (representation)
		{
			switch (type)
			{
				case BuildingSign.SignType.Green:
                    representation.GetComponent<SpriteRenderer>().sprite = SuccessSprite;
					break;

				case BuildingSign.SignType.Red:
                    representation.GetComponent<SpriteRenderer>().sprite = WarningSprite;
					break;
			}
		}
	}
}
