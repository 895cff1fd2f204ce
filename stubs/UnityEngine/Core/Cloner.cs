// Stand-in for Unity's Instantiate: a deep copy of an object tree, references inside the tree pointing at the copies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Host
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent is not null && parent.destroyed) parent = null;
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var assetMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                assetMap[original] = copy;
                Serialization.CopyFields(original, copy, assetMap);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var sourceT = source.transform;
            var root = CopyNode(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) Serialization.CopyFields(from, to, map);
            foreach (var (from, to) in pairs)
                if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;

            var t = root.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
                SceneManagement.SceneManager.MoveSubtree(root, parent.go.sceneHandle);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (worldStays)
            {
                t.localPos = parent == null ? sourceT.position : parent.InverseTransformPoint(sourceT.position);
                t.rotation = sourceT.rotation;
                if (parent == null) t.localScl = sourceT.lossyScale;
            }
            Engine.Instantiated(root);
            return original is Component oc ? (Object)map[oc] : root;
        }

        private static GameObject CopyNode(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
            dst.SetActiveRaw(src.activeSelf);
            map[src] = dst;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                map[c] = nc;
                if (c is Transform st) ((Transform)nc).CopyLocal(st);
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.children.ToArray())
            {
                var cc = CopyNode(child.go, map, pairs);
                cc.transform.parentT = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }
    }
}
