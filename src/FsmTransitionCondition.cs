/*
 * Transition conditions that read a value elsewhere. The FsmTransitionCondition attribute marks
 * methods on an IFsmAgent component as usable conditions, with an optional description. The
 * custom-function condition finds such a method by name and calls it through reflection. The flag
 * condition reads a named flag from FsmController.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// FsmTransitionCondition
/// </summary>
public class FsmTransitionCondition : Attribute
{
    public string Description { get; set; }
}

[Serializable]
public class FsmTransitionConditionCustomFunction : IFsmTransitionCondition
{
    [SerializeField]
    private string m_method;
    [SerializeField]
    private GameObject m_target;
    
    private IFsmAgent m_invokeTarget;
    private MethodInfo m_methodInfo;

    public void SetFunction(GameObject target, string name)
    {
        m_method = name;
        m_target = target;
        
        if (!string.IsNullOrEmpty(m_method) && m_target != null)
        {
            // The method is looked up on the IFsmAgent component of the target, not on the
            // GameObject.
            m_invokeTarget = m_target.GetComponent<IFsmAgent>();
            if (m_invokeTarget != null)
            {
                Type agentType = m_invokeTarget.GetType();
                // Only public methods that have the attribute are considered. ElementAt(0) throws
                // when none has the given name.
                m_methodInfo = agentType.GetMethods().Where(m => m.GetCustomAttributes(typeof(FsmTransitionCondition), false).Length > 0 && m.Name == m_method).ElementAt(0);
            }
        }
    }

    public bool Check()
    {
        // Fields filled from serialized data do not go through SetFunction, so the method is
        // resolved on the first Check.
        if (m_methodInfo == null) // unity serialization
        {
            SetFunction(m_target, m_method);
        }
        
        if (m_methodInfo != null && m_invokeTarget != null)
        {
            // The method takes no arguments, and its result is cast to bool.
            return (bool)m_methodInfo.Invoke(m_invokeTarget, null);
        }

        Sellevo.Core.Logger.LogError("FsmTransitionConditionCustomFunction - can't invoke method");
        // An unresolvable method is logged and counts as passed.
        return true;
    }

    public string GetDescription()
    {
        string methodSignature = string.Format("bool {0}()", m_method);
        // Until m_methodInfo is resolved by Check, only the signature is shown.
        if (m_methodInfo == null)
        {
            return methodSignature;
        }
        object[] attrs = m_methodInfo.GetCustomAttributes(typeof(FsmTransitionCondition), false);
        if (attrs.Length == 0)
        {
            return methodSignature;
        }
        var attrDesc = (FsmTransitionCondition)attrs[0];
        if (attrDesc == null)
        {
            return methodSignature;
        }

        return string.Format("{0} [{1}]", methodSignature, string.IsNullOrEmpty(attrDesc.Description) ? "No description" : attrDesc.Description);
    }
}

[Serializable]
public class FsmTransitionConditionFlag : IFsmTransitionCondition
{
    [SerializeField]
    private string m_flag;

    public FsmTransitionConditionFlag(GameObject target, string flag)
    {
        m_flag = flag;
    }

    public bool Check()
    {
        // Reads through the controller, so a flag never set or saved reads as false.
        return FsmController.Instance.GetFlag(m_flag);
    }

    public string GetDescription()
    {
        return m_flag;
    }
}
