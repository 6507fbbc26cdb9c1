// Stands in for Unity's UI: UnityEngine.Events (UnityEvent), UnityEngine.UI (Graphic, Image, Text,
// Outline, CanvasRenderer, Selectable, Button, Toggle, ToggleGroup, Slider, InputField) and
// UnityEngine.EventSystems (EventSystem.current, pointer handler interfaces).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Dictionary<object, object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
        internal override UnityEventBase Copy(Dictionary<object, object> map)
        {
            var e = (UnityEvent)MemberwiseClone();
            e.calls = calls.ConvertAll(a => (UnityAction)Object.Remap(a, map));
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
        internal override UnityEventBase Copy(Dictionary<object, object> map)
        {
            var e = (UnityEvent<T0>)MemberwiseClone();
            e.calls = calls.ConvertAll(a => (UnityAction<T0>)Object.Remap(a, map));
            return e;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
        public bool IsPointerOverGameObject() { return false; }
    }

    public class PointerEventData { }
    public interface IPointerDownHandler { }
    public interface IPointerUpHandler { }
    public interface IDragHandler { }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public float GetAlpha() { return alpha; }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        // Fades the CanvasRenderer's alpha over duration seconds (at once when inactive).
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            StopCoroutine("Fade");
            if (!gameObject.activeInHierarchy || duration <= 0) canvasRenderer.SetAlpha(alpha);
            else StartCoroutine("Fade", new Vector2(alpha, duration));
        }
        IEnumerator Fade(Vector2 target)
        {
            float from = canvasRenderer.GetAlpha();
            for (float t = 0; t < target.y; t += Time.deltaTime)
            {
                canvasRenderer.SetAlpha(Mathf.Lerp(from, target.x, t / target.y));
                yield return null;
            }
            canvasRenderer.SetAlpha(target.x);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite overrideSprite;
        float fill = 1f;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
    public class Outline : Shadow { }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup inGroup;
        public ToggleGroup group { set { inGroup = value; value.toggles.Add(this); } }
        bool on = true;
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                // In a group (none here allows switching off), the one toggle on stays on.
                if (!value && inGroup != null && !inGroup.toggles.Exists(t => t != this && t.on)) return;
                on = value;
                // Turning on turns the others of its group off, their handlers first.
                if (value && inGroup != null)
                    foreach (Toggle other in inGroup.toggles)
                        if (other != this) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float current;
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text = "";
    }
}
