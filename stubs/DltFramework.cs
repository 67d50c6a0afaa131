// Stand-in for the DltFramework scene framework, which runs only inside the engine: scene
// components with their entities, display processes and timed tasks on the frame loop; the
// listener frame component that hands the [AddListenerEvent] methods on to the app's flow; and the
// audio frame component, where sound is a device, so it only keeps the name of the clip playing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace DltFramework
{
    /// <summary>
    /// Marks a GameObject as an entity, found by its name.
    /// </summary>
    public class EntityItem : MonoBehaviour
    {
    }

    /// <summary>
    /// Marks a scene component's method that the app's flow calls through ListenerFrameComponent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AddListenerEventAttribute : Attribute
    {
    }

    public abstract class SceneComponent : MonoBehaviour
    {
        /// <summary>
        /// Per process, each entity it showed or hid and whether that entity was shown before.
        /// </summary>
        private readonly Dictionary<string, Dictionary<GameObject, bool>> processes = new Dictionary<string, Dictionary<GameObject, bool>>();

        private readonly Dictionary<string, Func<bool>> tasks = new Dictionary<string, Func<bool>>();

        public abstract void StartComponent();

        public abstract void EndComponent();

        /// <summary>
        /// The component T of the entity of that name, shown or hidden.
        /// </summary>
        protected T GetEntity<T>(string entityName)
        {
            EntityItem entity = GameObject.ComponentsInScene<EntityItem>().FirstOrDefault(item => item.gameObject.name == entityName);
            if (entity == null)
            {
                throw new KeyNotFoundException($"No entity named {entityName}");
            }
            return entity.gameObject.GetComponent<T>();
        }

        protected void DisplayEntity(bool show, params string[] entityNames)
        {
            foreach (string entityName in entityNames)
            {
                GetEntity<Transform>(entityName).gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Shows or hides the entities under the process, so that EntityReleaseProcess can put
        /// them back as they were before the process first touched them.
        /// </summary>
        protected void DisplayEntity(string processName, bool show, params string[] entityNames)
        {
            if (!processes.TryGetValue(processName, out Dictionary<GameObject, bool> shownBefore))
            {
                processes[processName] = shownBefore = new Dictionary<GameObject, bool>();
            }
            foreach (string entityName in entityNames)
            {
                GameObject entity = GetEntity<Transform>(entityName).gameObject;
                shownBefore.TryAdd(entity, entity.activeSelf);
                entity.SetActive(show);
            }
        }

        protected void EntityReleaseProcess(string processName)
        {
            if (processes.Remove(processName, out Dictionary<GameObject, bool> shownBefore))
            {
                foreach (KeyValuePair<GameObject, bool> pair in shownBefore)
                {
                    pair.Key.SetActive(pair.Value);
                }
            }
        }

        /// <summary>
        /// Calls start now, then action every interval seconds, count times, then complete. A task
        /// of the same name is replaced.
        /// </summary>
        protected void AddTask(string taskName, float interval, int count, Action start, Action complete, Action action)
        {
            DeleteTask(taskName);
            float startTime = Time.time;
            int done = 0;
            Func<bool> update = null;
            bool Running() => tasks.TryGetValue(taskName, out Func<bool> task) && task == update;
            update = () =>
            {
                while (Running() && done < count && Time.time >= startTime + (done + 1) * interval)
                {
                    done++;
                    action();
                }
                if (!Running() || done < count)
                {
                    return Running();
                }
                tasks.Remove(taskName);
                complete?.Invoke();
                return false;
            };
            tasks[taskName] = update;
            PlayerLoop.Add(update);
            start?.Invoke();
        }

        /// <summary>
        /// Stops the task without its complete; no task of that name is no error.
        /// </summary>
        protected void DeleteTask(string taskName)
        {
            tasks.Remove(taskName);
        }
    }

    /// <summary>
    /// A frame component is one per scene, made when it is first asked for.
    /// </summary>
    public abstract class FrameComponent<T> : MonoBehaviour where T : FrameComponent<T>, new()
    {
        public static T Instance => GameObject.ComponentsInScene<T>().FirstOrDefault() ?? new GameObject(typeof(T).Name).AddComponent<T>();
    }

    public class AudioFrameComponent : FrameComponent<AudioFrameComponent>
    {
        public string playingEffectAudio { get; private set; }

        public void PlayEffectAudio(string audioName)
        {
            playingEffectAudio = audioName;
        }
    }

    public partial class ListenerFrameComponent : FrameComponent<ListenerFrameComponent>
    {
        /// <summary>
        /// Calls the [AddListenerEvent] method of that name on the scene component of that type
        /// name, the overload chosen by the arguments given, and returns its result.
        /// </summary>
        public object Call(string componentName, string eventName, params object[] parameters)
        {
            SceneComponent sceneComponent = GameObject.ComponentsInScene<SceneComponent>().First(component => component.GetType().Name == componentName);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.OptionalParamBinding;
            MethodBase[] events = sceneComponent.GetType().GetMethods(flags)
                .Where(method => method.Name == eventName && method.IsDefined(typeof(AddListenerEventAttribute)))
                .ToArray<MethodBase>();
            MethodBase chosen = Type.DefaultBinder.BindToMethod(flags, events, ref parameters, null, null, null, out _);
            return chosen.Invoke(sceneComponent, BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }
    }
}
