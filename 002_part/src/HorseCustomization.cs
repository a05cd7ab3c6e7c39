/*
 * Assigns materials to child renderers by name. Each HorseMaterial pairs one material with the
 * renderer names that should use it. Start applies the serialized set, and ApplyMaterials can swap
 * in a new set later.
 */
using System;
using UnityEngine;

public class HorseCustomization : MonoBehaviour
{
	[Serializable]
	public struct HorseMaterial
	{
		public Material material;

		public string[] renderObjectsNames;
	}

	[SerializeField]
	private HorseMaterial[] hMaterials;

	public HorseMaterial[] GetMaterials()
	{
		return hMaterials;
	}

	public void ApplyMaterials(HorseMaterial[] horseMaterials)
	{
		if (horseMaterials == null)
		{
			// Null is ignored, and the current set stays stored.
			return;
		}
		// Stored so GetMaterials and later parameterless calls use the last applied set.
		hMaterials = horseMaterials;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < hMaterials.Length; i++)
		{
			HorseMaterial horseMaterial = hMaterials[i];
			for (int j = 0; j < horseMaterial.renderObjectsNames.Length; j++)
			{
				string renderObjectName = horseMaterial.renderObjectsNames[j];
				for (int k = 0; k < renderers.Length; k++)
				{
					Renderer renderer = renderers[k];
					// Every renderer with an exactly matching name gets the material. A later
					// entry overwrites an earlier one for the same renderer. Assigning
					// sharedMaterial creates no per-renderer material copy.
					if (renderer.name.CompareTo(renderObjectName) == 0)
					{
						renderer.sharedMaterial = horseMaterial.material;
					}
				}
			}
		}
	}

	public void ApplyMaterials()
	{
		ApplyMaterials(hMaterials);
	}

	private void Start()
	{
		ApplyMaterials();
	}
}
