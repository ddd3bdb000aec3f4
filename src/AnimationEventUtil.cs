using UnityEngine;
using Bones2D;

/// <summary>
/// 介入所有动画完成后的事件
/// </summary>
public class AnimationEventUtil : MonoBehaviour
{
    //动画结束动作
    public UnityEngine.Events.UnityAction<AnimationEvent> onAnimationEnd;
    /// <summary>
    /// Seconds added to each clip's length when placing its end event. A negative value fires the
    /// event before the clip ends.
    /// </summary>
    public float animationLenthDelta;//调整时间

    void Awake()
    {
      
    }

    protected void OnEnable()
    {
        
    }


    // Use this for initialization
    void Start()
    {
        // Events are added here; a clip that already has its end event (shared by another
        // instance, or from an earlier run of the level) gets no second one.
        AddAnimationEndEvents();
    }

    // Update is called once per frame
    void Update()
    {

    }

    //添加多个动画、每个动画完成后执行的事件处理回调函数
    private void AddAnimationEndEvents()
    {
        Armature[] armatures = GetComponentsInChildren<Armature>();
        foreach (Armature armature in armatures)
        {
            Animator ator = armature.animator;
            // An armature with no animator, controller or clips gets no events; the others still
            // do.
            if (null == ator || null == ator.runtimeAnimatorController)
                continue;

            RuntimeAnimatorController rac = ator.runtimeAnimatorController;
            AnimationClip[] acs = rac.animationClips;
            if (acs == null || acs.Length == 0)
                continue;

            foreach (AnimationClip ac in rac.animationClips)
            {
                if (null != ac && !System.Array.Exists(ac.events, e => e.functionName == "OnAnimationEnd"))
                {
                    AnimationEvent _ae = new AnimationEvent();
                    // Example: a 1.5 s clip with a delta of 0.1 gets its event at 1.6 s.
                    _ae.time = ac.length + animationLenthDelta;
                    // Unity delivers the event by method name to components on the Animator's
                    // GameObject. The clip name in stringParameter tells listeners which animation
                    // ended.
                    _ae.functionName = "OnAnimationEnd";
                    _ae.stringParameter = ac.name;
                    ac.AddEvent(_ae);
                }
            }
        }
       
    }

    //添加对一个动画的事件处理
    private void AddAnimationEndEvent()
    {
        if (GetComponentInChildren<Armature>() == null)
        {
            return;
        }
        Animator ator = GetComponentInChildren<Armature>().animator;
        if (null == ator || null == ator.runtimeAnimatorController)
            return;

        RuntimeAnimatorController rac = ator.runtimeAnimatorController;
        AnimationClip[] acs = rac.animationClips;
        if (acs == null || acs.Length == 0)
            return;

        foreach (AnimationClip ac in rac.animationClips)
        {
            if (null != ac && !System.Array.Exists(ac.events, e => e.functionName == "OnAnimationEnd"))
            {
                AnimationEvent _ae = new AnimationEvent();
                _ae.time = ac.length + animationLenthDelta;
                _ae.functionName = "OnAnimationEnd";
                _ae.stringParameter = ac.name;
                ac.AddEvent(_ae);
            }
        }
    }

    //动画结束动作
    private void OnAnimationEnd(AnimationEvent ae)
    {
        if (null != onAnimationEnd)
            this.onAnimationEnd(ae);
    }

}
