/*
 * Caches the sibling Animator in Awake and exposes one-argument methods that set a named bool
 * parameter to true or false.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorTool : MonoBehaviour
{
    private Animator m_animator;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }
    
    public void SetParametrTrue(string name)
    {
        m_animator.SetBool(name, true);
    }
    
    public void SetParametrFalse(string name)
    {
        m_animator.SetBool(name, false);
    }
}
