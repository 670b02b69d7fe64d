// The host's part: a listener wired in the Inspector on a prefab's Button or Toggle (Unity keeps it in the
// prefab file; the engine stand-in keeps only listeners added in code). Each copy of the prefab wires its
// own control in Awake to the named method of Target, which the copy points at its own part. The method
// takes nothing, or the Button, Toggle or GameObject that was pressed, as Unity's persistent calls do.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class InspectorListener : MonoBehaviour
{
    public Component Target;
    public string Method;

    /// <summary>
    /// Wires control (a Button or Toggle of a prefab) to target's method.
    /// </summary>
    public static void Wire(Component control, Component target, string method)
    {
        InspectorListener listener = control.gameObject.AddComponent<InspectorListener>();
        listener.Target = target;
        listener.Method = method;
    }

    private void Awake()
    {
        MethodInfo method = Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null)
        {
            throw new MissingMethodException(Target.GetType().Name, Method);
        }

        ParameterInfo[] parameters = method.GetParameters();
        object argument = parameters.Length == 0 ? null
            : parameters[0].ParameterType == typeof(GameObject) ? gameObject
            : (object)GetComponent(parameters[0].ParameterType);
        object[] arguments = parameters.Length == 0 ? null : new[] { argument };

        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() => method.Invoke(Target, arguments));
            return;
        }
        Toggle toggle = GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.onValueChanged.AddListener(isOn => method.Invoke(Target, arguments));
        }
    }
}
