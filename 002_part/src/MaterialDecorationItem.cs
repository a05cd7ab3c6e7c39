/*
 * Applies stored material sets to renderers when switched on through IDecoration. Each
 * MaterialDecoration pairs one renderer with the array it assigns to sharedMaterials.
 */
using System;
using UnityEngine;

public class MaterialDecorationItem : MonoBehaviour, IDecoration {

    [SerializeField]
    private MaterialDecoration[] materialDecorations;

    void IDecoration.SetDecoration(bool value) {
        // Passing false does nothing, so materials applied earlier stay in place.
        if (value)
            foreach (MaterialDecoration matDec in materialDecorations)
                matDec.ApplyMaterials();
    }

    [Serializable]
    public class MaterialDecoration {
        [SerializeField]
        private Renderer rendererTarget;

        [SerializeField]
        private Material[] materials;

        public void ApplyMaterials() {
            rendererTarget.sharedMaterials = materials;
        }
    }
}
