/*
 * Pooled numbered block that shows its value as text and picks a background sprite by value; its
 * background and number switch sorting layers when it leaves the bullet slot for the board.
 */
using UnityEngine;

public class BlockCtrl : MonoBehaviour
{
	public NumberSpriteSource bgSource;

	public int curNumber { get; private set; }

	private NumberCtrl numberCtrl;

	private SpriteRenderer spriteRenderer;

	void Awake() {
		numberCtrl = GetComponent<NumberCtrl>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void SetNumber(int num) {
		curNumber = num;
		numberCtrl.SetValue(num.ToString());

		// The sprite index is log2 of the value minus one, so 2 uses sprite 0 and 64 sprite 5;
		// values past the last sprite reuse it.
		var magn = Mathf.Log(num, 2);
		var spriteIdx = (int)magn - 1;
		if (spriteIdx > bgSource.Count - 1) {
			spriteIdx = bgSource.Count - 1;
		}
		spriteRenderer.sprite = bgSource.Get(spriteIdx);
		spriteRenderer.color = Color.white;
	}

    public void SetSortingLayerBeforeShooting() {
        spriteRenderer.sortingLayerName = "BulletBlockBg";
		numberCtrl.SetSortingLayerBeforeShooting();
    }

	public void SetSortingLayerAfterShooting() {
		spriteRenderer.sortingLayerName = "BlockBg";
		numberCtrl.SetSortingLayerAfterShooting();
	}
}
