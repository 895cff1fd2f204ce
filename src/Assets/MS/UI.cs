/*
 * Static helpers shared by the UI code: layout constants and a button style for thumbnail
 * previews, a collider name suffix, per-axis grid snapping, copying a component's properties onto
 * a new component by reflection, and a lookup of animator parameters by name. UISettings holds
 * trigger names and delay values as mutable statics, so a change made anywhere is seen by every
 * reader.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;


namespace MS {
    public static class UI {
        public static int stdH = 24;
        public static int stdSpacing = 8;
        public static int uiPreviewThumnailColumns = 3;
        /// <summary>
        /// Built as a copy of the skin's button style, so the changes made in
        /// InitStylePrefabThumbnailPreview do not touch the skin itself.
        /// </summary>
        public static GUIStyle uiPreviewStyle = new GUIStyle(GUI.skin.button);
        public static GUILayoutOption[] uiPreviewLayout = { };

        /// <summary>
        /// Changes the shared static style in place, so every user of uiPreviewStyle sees the
        /// yellow focus and hover text, stdSpacing margin and padding on all four sides, and the
        /// image centred above the label.
        /// </summary>
        public static void InitStylePrefabThumbnailPreview() {
            uiPreviewStyle.focused.textColor = Color.yellow;
            uiPreviewStyle.hover.textColor = Color.yellow;
            uiPreviewStyle.margin = new RectOffset(stdSpacing, stdSpacing, stdSpacing, stdSpacing);
            uiPreviewStyle.padding = new RectOffset(stdSpacing, stdSpacing, stdSpacing, stdSpacing);
            uiPreviewStyle.imagePosition = ImagePosition.ImageAbove;
            uiPreviewStyle.alignment = TextAnchor.MiddleCenter;
        }
    }

    public static class Prefixes {
        public static string collider = "_collider";
    }

    public static class HelperFn {
        /// <summary>
        /// Snaps each axis on its own, so a zero component in snapSize leaves only that axis
        /// unchanged.
        /// </summary>
        public static Vector3 SnapValue(Vector3 value, Vector3 snapSize) {
            return new Vector3(
                SnapValue(value.x, snapSize.x),
                SnapValue(value.y, snapSize.y),
                SnapValue(value.z, snapSize.z)
            );
        }

        /// <summary>
        /// Rounds to the nearest multiple of snapSize, e.g. 7.3 with size 2 gives 7.3/2 = 3.65,
        /// rounded to 4, times 2 = 8; a size of about zero returns the value as is instead of
        /// dividing by zero.
        /// </summary>
        public static float SnapValue(float value, float snapSize) {
            return Mathf.Approximately(snapSize, 0f) ? value : Mathf.Round(value / snapSize) * snapSize;
        }

        /// <summary>
        /// Adds a new T to the target, then copies each writable public instance property declared
        /// directly on that type from the source; inherited properties and fields are not copied,
        /// and a property whose get or set throws is skipped without an error.
        /// </summary>
        public static T CloneComponent<T>(T srcComponent, GameObject targetGameObject) where T : Component {
            BindingFlags flags = (BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
            T targetComponent = targetGameObject.AddComponent<T>();

            var properties = targetComponent.GetType().GetProperties(flags);
            foreach(var property in properties) {
                if(property.CanWrite) {
                    try {
                        property.SetValue(targetComponent, property.GetValue(srcComponent, null), null);
                    }
                    catch { }
                }
            }
            return targetComponent;
        }

        public static void EditorAddToSelection(GameObject objToAdd) {
        }

        public static void EditorAddToSelection(GameObject[] objToAdd) {
        }

        /// <summary>
        /// Linear scan that returns true on the first name match; an empty array gives false, and a
        /// null array throws when foreach starts.
        /// </summary>
        public static bool CheckIfParameterExists(AnimatorControllerParameter[] parameters, string parameterName) {
            foreach (AnimatorControllerParameter parameter in parameters) {
                if (parameter.name == parameterName) {
                    return true;
                }
            }
            return false;
        }
    }

    public static class UISettings {
        public static string triggerActivate = "activate";
        public static string triggerClose = "close";
        public static float initialDelay = 0.1f;
        public static float stepDelay = 0.1f;
    }
}
