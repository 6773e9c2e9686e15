/*
 * Full-screen black Image that registers with GameCore at start; GameCore sets its opacity through
 * SetAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Fade : MonoBehaviour
{
	private Image image;

	void Start()
	{
		GameCore.instance.fade = this;
		image = GetComponent<Image>();
	}

	public void SetAlpha(float alpha)
	{
		image.color = new Color(0, 0, 0, alpha);
	}
}
