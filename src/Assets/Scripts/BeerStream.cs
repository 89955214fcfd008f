/*
 * Animates a pouring beer stream and fills the BeerGlass while active and overlapping: any
 * collider in its trigger counts, and leaving calls StopFillBeer.
 */
using UnityEngine;

public class BeerStream : MonoBehaviour
{
	BeerGlass glass;
	float maskSY;
	float streamSpeed = 3f;
	float maskTY = 0.5f;

	public bool isActive;
	public bool isFillTarget;

	Material material;
	Vector2 mainTexOffset;
	Vector2 maskTexOffset;

	void Start()
	{
		glass = GameObject.Find("BeerGlass").GetComponent<BeerGlass>();
		material = renderer.material;
		mainTexOffset = Vector2.zero;
		maskTexOffset = new Vector2(0, 0.5f);
		material.SetTextureOffset("_GradientTex", maskTexOffset);
	}
	
	void Update()
	{
		// Mask offset moves at 3 per second toward its target: 1 after StartStream, or 1.5 after
		// StopStream, which then resets to 0.5 so the next pour starts from the start state; e.g.
		// 0.5 to 1 takes about 0.17 seconds.
		if (maskSY != 0)
		{
			maskTexOffset.y += maskSY * Time.deltaTime;
			if (maskTexOffset.y >= maskTY)
			{
				if (maskTY == 1.5f)
					maskTY = 0.5f;

				maskTexOffset.y = maskTY;
				maskSY = 0;
			}
			material.SetTextureOffset("_GradientTex", maskTexOffset);
		}

		// The main texture scrolls 3 per second and wraps at 1.
		mainTexOffset.y = Mathf.Repeat(mainTexOffset.y + streamSpeed * Time.deltaTime, 1f);
		material.SetTextureOffset("_MainTex", mainTexOffset);
	}

	void OnTriggerEnter(Collider other)
	{
		isFillTarget = true;
	}

	void OnTriggerExit(Collider other)
	{
		isFillTarget = false;
		glass.StopFillBeer();
	}

	void OnTriggerStay(Collider other)
	{
		if (isActive)
			glass.FillBeer();
	}

	public void StartStream()
	{
		maskSY = streamSpeed;
		maskTY = 1f;
		isActive = true;
	}

	public void StopStream()
	{
		maskSY = streamSpeed;
		maskTY = 1.5f;
		isActive = false;
	}

	void OnDestroy()
	{
		// renderer.material in Start made a per-object material copy, so it is destroyed along
		// with the object.
		DestroyImmediate(material);
	}
}
