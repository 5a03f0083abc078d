// Stands in for Unity's editor (UnityEditor): the TagManager asset, whose "layers" property holds the
// 32 layer names that LayerMask.LayerToName reads.
using System.Linq;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        static readonly Object _tagManager = new Object { name = "TagManager" };

        public static Object[] LoadAllAssetsAtPath(string assetPath) =>
            assetPath == "ProjectSettings/TagManager.asset" ? new[] { _tagManager } : new Object[0];
    }

    public class SerializedProperty
    {
        public string stringValue;
        internal SerializedProperty[] elements;
        public SerializedProperty GetArrayElementAtIndex(int index) => elements[index];
    }

    public class SerializedObject
    {
        readonly SerializedProperty _layers = new SerializedProperty
        {
            elements = LayerMask.names.Select(n => new SerializedProperty { stringValue = n }).ToArray()
        };

        /// <summary>
        /// The object is ignored and every instance shows the runtime layer table, unlike Unity,
        /// which serializes the given asset.
        /// </summary>
        public SerializedObject(Object obj) { }

        public SerializedProperty FindProperty(string propertyPath) => propertyPath == "layers" ? _layers : null;

        public bool ApplyModifiedProperties()
        {
            for (int i = 0; i < LayerMask.names.Length; i++) { LayerMask.names[i] = _layers.elements[i].stringValue; }
            return true;
        }
    }
}
