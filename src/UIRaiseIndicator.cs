/*
 * Fills a stack of sprites in array order to show a fraction of their combined height, which Awake
 * sums once.
 */
using UnityEngine;

public class UIRaiseIndicator : MonoBehaviour
{
	[SerializeField]
	private UISprite[] _sprParts;

	[SerializeField]
	private UITweener _twnIndicating;

	private float _height;

	private void Awake()
	{
		if (_sprParts == null || _sprParts.Length <= 0)
		{
			return;
		}
		_height = 0f;
		for (int i = 0; i < _sprParts.Length; i++)
		{
			_height += _sprParts[i].height;
		}
	}

	public void Show()
	{
		for (int i = 0; i < _sprParts.Length; i++)
		{
			_sprParts[i].fillAmount = 0f;
		}
		gameObject.SetActive(true);
	}

	public void Indicate(float value)
	{
		if (_sprParts == null || _sprParts.Length <= 0)
		{
			return;
		}
		float heightSoFar = 0f;
		// Parts below the target fill fully, the part holding it fills partly, and later parts
		// keep their old fill, which Show resets to zero. Heights 10, 20, 30 with value 0.25 give
		// fills 1 and 0.25, and the third part stays as before.
		float targetHeight = _height * value;
		for (int i = 0; i < _sprParts.Length; i++)
		{
			heightSoFar += _sprParts[i].height;
			if (targetHeight < heightSoFar)
			{
				_sprParts[i].fillAmount = 1f - (heightSoFar - targetHeight) / _sprParts[i].height;
				break;
			}
			_sprParts[i].fillAmount = 1f;
		}
	}
}
