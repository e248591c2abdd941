/*
 * Makes the attached mesh flash once per second by driving two shader properties through a shared
 * material property block. Start installs the block, then every second launches a flash coroutine.
 * Over four rounds of three frames each, the flash goes white fill, then dark red fill, then zero
 * fill alpha.
 */
using System.Collections;
using UnityEngine;

public class SampleSkeletonFillUse : MonoBehaviour {

	private MeshRenderer meshRenderer;
	private MaterialPropertyBlock block;

	IEnumerator Start () {
		meshRenderer = GetComponent<MeshRenderer>();
		block = new MaterialPropertyBlock();
		meshRenderer.SetPropertyBlock(block);

		while (true) {
			yield return new WaitForSeconds(1f);
			StartCoroutine(FlashRoutine());
		}
	}

	IEnumerator FlashRoutine() {
		int fillAlpha = Shader.PropertyToID("_FillAlpha");
		int fillColor = Shader.PropertyToID("_FillColor");

		for (int i = 0; i < 4; i++) {
			block.SetFloat(fillAlpha, 1f);
			block.SetColor(fillColor, Color.white);
			meshRenderer.SetPropertyBlock(block);
			yield return null;

			block.SetColor(fillColor, new Color(0.8f, 0, 0, 1));
			meshRenderer.SetPropertyBlock(block);
			yield return null;

			block.SetFloat(fillAlpha, 0f);
			meshRenderer.SetPropertyBlock(block);
			yield return null;
		}
	}
}
