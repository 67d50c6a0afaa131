// Stand-in for the Mixed Reality Toolkit (MRTK), which runs only inside the engine: the
// interactable with its click event and its touch and focus (hover) receivers, the bounding box,
// and the mesh outline. A user's click, touch or hover is the host invoking that event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public UnityEvent OnClick = new UnityEvent();

        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>();

        /// <summary>
        /// The first receiver of type T among the interactable's events, or null.
        /// </summary>
        public T GetReceiver<T>()
        {
            return InteractableEvents.Select(interactableEvent => interactableEvent.Receiver).OfType<T>().FirstOrDefault();
        }
    }

    public class InteractableEvent
    {
        public object Receiver;
    }

    public class InteractableOnTouchReceiver
    {
        public UnityEvent OnTouchStart = new UnityEvent();
        public UnityEvent OnTouchEnd = new UnityEvent();
    }

    public class InteractableOnFocusReceiver
    {
        public UnityEvent OnFocusOn = new UnityEvent();
        public UnityEvent OnFocusOff = new UnityEvent();
    }

    public class BoundingBox : MonoBehaviour
    {
    }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    /// <summary>
    /// Enabling adds OutlineMaterial after the renderer's materials; disabling puts back the
    /// materials it had when the outline was enabled.
    /// </summary>
    public class MeshOutline : MonoBehaviour
    {
        private Material[] defaultMaterials;

        public Material OutlineMaterial { get; set; }

        public override bool enabled
        {
            get => base.enabled;
            set
            {
                if (value == base.enabled)
                {
                    return;
                }
                base.enabled = value;
                MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
                if (value)
                {
                    defaultMaterials = meshRenderer.materials;
                    meshRenderer.materials = defaultMaterials.Append(OutlineMaterial).ToArray();
                }
                else if (defaultMaterials != null)
                {
                    meshRenderer.materials = defaultMaterials;
                    defaultMaterials = null;
                }
            }
        }
    }
}
