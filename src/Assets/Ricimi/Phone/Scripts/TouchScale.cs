/*
 * Shows a sprite enlarged on a pop-up layer and lets the user drag it with one finger and
 * pinch-zoom it with two, keeping it inside a screen band. init takes the sprite and records its
 * position, scale, sorting order, layer and the current key receiver. It then moves the sprite to
 * the world origin on the "pop" layer with its collider off. Update applies drag and pinch to
 * positionV3 and scaleV3, then clamps both axes with the same rules after each change. A tap
 * without movement, or an A or Escape key through onKeyCode, calls onBack, which puts every saved
 * value back and destroys this object.
 */
using UnityEngine;

public class TouchScale : MonoBehaviour
{
    private Touch touch;
    public GameObject targetGO;

    /// <summary>
    /// Working position and scale in the target's parent space, written to the transform after each
    /// clamp.
    /// </summary>
    private Vector3 positionV3;
    private Vector3 scaleV3;

	private GameObject caller;

	private float lastDist;
    private float curDist;
    /// <summary>
    /// Zoom factor relative to the saved scale, held between minimumDistance and maximumDistance (1
    /// to 4), so the sprite never gets smaller than its saved x scale.
    /// </summary>
    private float distance = 1.0f;
    private float minimumDistance = 1.0f;
    private float maximumDistance = 4.0f;

    /// <summary>
    /// Unscaled sprite size, taken in init as the texture size in pixels divided by 100.
    /// </summary>
    private float width;
    private float height;

    private Vector3 positionV3_save;
    private Vector3 scaleV3_save;

    private int sortingOrder_save;
	private string sortingLayerName_save;

	/// <summary>
	/// Set by any finger movement; a single-finger end with it still false counts as a tap and
	/// closes the view.
	/// </summary>
	bool isMove;

	void Start()
	{
		ADControl.getInstance().BannerIsShow = false;
	}

    void Update()
    {
        if (Input.touchCount == 1)
        {
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				isMove = false;
			}
			else if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				if(!isMove)
				{
					onBack();
				}
			}
			else if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				isMove = true;
                touch = Input.GetTouch(0);
                // Drag converts finger movement in pixels at 0.03 per pixel, so a 10-pixel swipe
                // moves the sprite 0.3 units.
                positionV3.x += touch.deltaPosition.x * 1 * 0.03f;
                positionV3.y += touch.deltaPosition.y * 1 * 0.03f;

                // If the scaled width fits in the 6.4-unit band, both edges are kept inside
                // -3.2..3.2. For example, with width 4 at scale 1 and x at 2, the right edge at 4
                // is past 3.2, so x becomes 1.2.
                if (scaleV3.x * width <= 640 * 0.01f)
                {
                    if (positionV3.x - scaleV3.x * width / 2f < -3.2f)
                    {
                        positionV3.x = -3.2f + scaleV3.x * width / 2;
                    }

                    if (positionV3.x + scaleV3.x * width / 2 > 3.2f)
                    {
                        positionV3.x = 3.2f - scaleV3.x * width / 2;
                    }
                }
                else
                {
                    // If the sprite is wider than the band, its edges are kept outside it so the
                    // band stays covered. For example, with scaled width 8 and x at 1, the left
                    // edge at -3 is inside -3.2, so x becomes 0.8.
                    if (positionV3.x - scaleV3.x * width / 2 > -3.2f)
                    {
                        positionV3.x = -3.2f + scaleV3.x * width / 2;
                    }

                    if (positionV3.x + scaleV3.x * width / 2 < 3.2f)
                    {
                        positionV3.x = 3.2f - scaleV3.x * width / 2;
                    }
                }

                // The vertical band runs from -xiuzheng - 9.6*k up to -xiuzheng, and it uses the
                // same fit-inside-or-cover rule as the horizontal one.
                if (scaleV3.x * height <= 960 * 0.01f * k)
                {
					if (positionV3.y - scaleV3.x * height / 2f < -9.6f * k - xiuzheng)
                    {
						positionV3.y = -xiuzheng - 9.6f * k + scaleV3.x * height / 2;
                    }

					if (positionV3.y + scaleV3.x * height / 2 > -xiuzheng)
                    {
						positionV3.y = -xiuzheng - scaleV3.x * height / 2;
                    }
                }
                else
                {
					if (positionV3.y - scaleV3.x * height / 2f > -9.6f * k - xiuzheng)
                    {
						positionV3.y = -xiuzheng - 9.6f * k + scaleV3.x * height / 2;
                    }

					if (positionV3.y + scaleV3.x * height / 2 < -xiuzheng)
                    {
						positionV3.y = -xiuzheng - scaleV3.x * height / 2;
                    }
                }

                targetGO.transform.localPosition = positionV3;
			}
        }
        else if (Input.touchCount > 1)
        {
			// lastDist is reset when either finger lands, so the first move is compared with the
			// starting spread.
			if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
			{
				lastDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			}
			if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
			{
				isMove = true;
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);
                curDist = Vector2.Distance(touch0.position, touch1.position); //结束时两点之间距离	  		
				float num = 70f;

                // Spreading the fingers grows distance and pinching shrinks it, by the length of
                // the difference of the two fingers' frame movements divided by 70. Moves of (5,0)
                // and (-5,0) change it by 10/70, about 0.14.
                if (curDist > lastDist)
                {
                    distance += Vector2.Distance(touch0.deltaPosition, touch1.deltaPosition) / num;

                }
                else
                {
                    distance -= Vector2.Distance(touch0.deltaPosition, touch1.deltaPosition) / num;
                }

				lastDist = curDist;
				
                if (distance <= minimumDistance)
                {
                    distance = minimumDistance;
                }

                if (distance >= maximumDistance)
                {
                    distance = maximumDistance;
                }

                // Both axes take the saved x scale times distance, while z keeps the saved value.
                scaleV3.x = scaleV3.y = scaleV3_save.x * distance;
                targetGO.transform.localScale = scaleV3;

                // Zooming changes the sprite's extent, so the position is clamped again with the
                // same rules used for dragging.
                if (scaleV3.x * width <= 640 * 0.01f)
                {
                    if (positionV3.x - scaleV3.x * width / 2f < -3.2f)
                    {
                        positionV3.x = -3.2f + scaleV3.x * width / 2;
                    }

                    if (positionV3.x + scaleV3.x * width / 2 > 3.2f)
                    {
                        positionV3.x = 3.2f - scaleV3.x * width / 2;
                    }
                }
                else
                {
                    if (positionV3.x - scaleV3.x * width / 2 > -3.2f)
                    {
                        positionV3.x = -3.2f + scaleV3.x * width / 2;
                    }

                    if (positionV3.x + scaleV3.x * width / 2 < 3.2f)
                    {
                        positionV3.x = 3.2f - scaleV3.x * width / 2;
                    }
                }

				if (scaleV3.x * height <= 960 * 0.01f * k)
				{
					if (positionV3.y - scaleV3.x * height / 2f < -9.6f * k - xiuzheng)
					{
						positionV3.y = -xiuzheng - 9.6f * k +scaleV3.x * height / 2;
					}
					
					if (positionV3.y + scaleV3.x * height / 2 > -xiuzheng)
					{
						positionV3.y = -xiuzheng - scaleV3.x * height / 2;
					}
				}
				else
				{
					if (positionV3.y - scaleV3.x * height / 2f > -9.6f * k - xiuzheng)
					{
						positionV3.y = -xiuzheng - 9.6f * k + scaleV3.x * height / 2;
					}
					
					if (positionV3.y + scaleV3.x * height / 2 < -xiuzheng)
					{
						positionV3.y = -xiuzheng - scaleV3.x * height / 2;
					}
				}

                targetGO.transform.localPosition = positionV3;
			}
        }
    }

	/// <summary>
	/// Update depends on the sizes, k and xiuzheng that are set only here. setCurrentGO runs first
	/// so that the previous key receiver is captured before anything else changes.
	/// </summary>
	void init(GameObject target)
    {
		setCurrentGO();

        targetGO = target;
        positionV3_save = targetGO.transform.localPosition;
        scaleV3_save = scaleV3 = targetGO.transform.localScale;
        sortingOrder_save = targetGO.GetComponent<SpriteRenderer>().sortingOrder;
		sortingLayerName_save = targetGO.GetComponent<SpriteRenderer>().sortingLayerName;
        width = targetGO.GetComponent<SpriteRenderer>().sprite.texture.width / 100f;
        height = targetGO.GetComponent<SpriteRenderer>().sprite.texture.height / 100f;

        // The sprite is placed at the world origin first, and localPosition is then read back so
        // positionV3 holds that point in parent space.
        targetGO.transform.position = new Vector3(0, 0, -6);
		positionV3 = targetGO.transform.localPosition;
        targetGO.GetComponent<SpriteRenderer>().sortingOrder = 101;
		targetGO.GetComponent<SpriteRenderer>().sortingLayerName = "pop";
        targetGO.GetComponent<BoxCollider>().enabled = false;
		
        this.transform.localPosition = new Vector3(0, 0, -6);

		// Adds the local y of the parent and of the fourth ancestor, which shifts the vertical
		// band. The target needs at least four ancestors for this line to work.
		xiuzheng = targetGO.transform.parent.parent.parent.parent.localPosition.y + targetGO.transform.parent.localPosition.y;

		// k follows UIadaptation. On a 1080x1920 screen getXY is (0.84375, 1), so k is 1/0.84375,
		// about 1.185, and the band becomes about 11.4 units tall.
		if(UIadaptation.getXY().x <= UIadaptation.getXY().y)
		{
			k = 1f / UIadaptation.getOnly();
		}
		else
		{
			k = 1f * UIadaptation.getOnly();
		}
    }

	/// <summary>
	/// Keeps the receiver that was active before, so that onBack can hand key input back to it.
	/// </summary>
	void setCurrentGO()
	{
		caller = keyMonitor.getInstance().CurrentReceiver;
		keyMonitor.getInstance().CurrentReceiver = this.gameObject;
	}

	float k;
	float xiuzheng;
	void onKeyCode(KeyCode kc)
	{
		if(kc == KeyCode.A || kc == KeyCode.Escape)
		{
			onBack();
		}
	}

	/// <summary>
	/// Reverses init: it restores the saved order, layer, position, scale, collider and key
	/// receiver. It then broadcasts onScalePic false, shows the banner again and destroys this
	/// object, so each instance serves one target.
	/// </summary>
	void onBack()
	{
		targetGO.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder_save;
		targetGO.GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName_save;
		targetGO.transform.localPosition = positionV3_save;
		targetGO.transform.localScale = scaleV3_save;
		targetGO.GetComponent<BoxCollider>().enabled = true;

		keyMonitor.getInstance().CurrentReceiver = caller;
		Messenger.Broadcast<bool>("onScalePic", false);
		
		ADControl.getInstance().BannerIsShow = true;
		Destroy(this.gameObject);
	}
}
