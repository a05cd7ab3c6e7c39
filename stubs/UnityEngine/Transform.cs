// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, sibling order),
// local and world position/rotation/scale and, for UI, a screen-space overlay rect. Own code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Parent scales multiply per axis and ignore rotation, so under a rotated parent with
            // unequal scale this differs from Unity, whose lossy scale follows the rotated axes.
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return localToWorldMatrix.MultiplyPoint3x4(point);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy taken when the loop starts, so children reparented or destroyed
            // during a foreach are all still visited; Unity walks the live child list, where
            // reparenting inside the loop skips children.
            return children.ToArray().GetEnumerator();
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        List<Transform> Siblings
        {
            get { return parentTransform != null ? parentTransform.children : EngineLoop.roots; }
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Can't make " + name + " a child of its own descendant " + parent.name);
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            Siblings.Remove(this);
            parentTransform = parent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                if (parent != null)
                {
                    Vector3 p = parent.lossyScale;
                    localScl = new Vector3(Div(worldScale.x, p.x), Div(worldScale.y, p.y), Div(worldScale.z, p.z));
                }
                else
                {
                    localScl = worldScale;
                }
            }
            EngineLoop.Refresh(gameObject);
        }

        static float Div(float a, float b)
        {
            return Mathf.Approximately(b, 0f) ? a : a / b;
        }

        /// <summary>Replaces this transform by a RectTransform in place, as adding a UI component does.</summary>
        internal RectTransform MakeRect()
        {
            if (this is RectTransform rect)
            {
                return rect;
            }
            RectTransform r = new RectTransform();
            r.owner = owner;
            r.localPos = localPos;
            r.localRot = localRot;
            r.localScl = localScl;
            r.parentTransform = parentTransform;
            r.children = children;
            List<Transform> siblings = Siblings;
            siblings[siblings.IndexOf(this)] = r;
            foreach (Transform child in children)
            {
                child.parentTransform = r;
            }
            owner.components[0] = r;
            owner.transformComponent = r;
            destroyed = true;
            return r;
        }
    }

    /// <summary>
    /// Screen-space overlay rect: world units are screen pixels. The rect is sizeDelta plus the
    /// stretch between the anchors in the parent rect; anchoredPosition is the pivot's offset from
    /// the anchor reference point.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 size = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { Keep(() => anchorMinValue = value); }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { Keep(() => anchorMaxValue = value); }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            // Resizing moves no child: each child keeps its localPosition, so a child whose anchor
            // reference point shifts with the parent's size (anchors or parent pivot off-centre)
            // gets a different anchoredPosition; Unity keeps the child's anchoredPosition and
            // moves the child instead.
            set { size = value; }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect.size;
                float w = size.x + parentSize.x * (anchorMaxValue.x - anchorMinValue.x);
                float h = size.y + parentSize.y * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        Rect ParentRect
        {
            get { return parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                float ax = Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x);
                float ay = Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y);
                return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        void Keep(Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Matrix4x4 m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
