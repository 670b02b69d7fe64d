/*
 * Extension helpers that set or tween the alpha of everything under a GameObject: UI Images and
 * Texts, Renderers through SpriteExtentions, and particle systems, whose emission is switched on
 * or off instead of faded. Each method collects components with GetComponentsInChildren, so the
 * root itself is included and inactive children are skipped. Tweens are DOTween tweens tagged with
 * the caller's id and ease, so a whole group can be addressed by that id.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public static class CascadeOpacity
{
    /// <summary>
    /// Sets alpha immediately and keeps each component's RGB.
    /// </summary>
    public static void SetForUi(this GameObject root, float value)
    {
        List<Image> images = root.GetComponentsInChildren<Image>().ToList();
        List<Text> texts = root.GetComponentsInChildren<Text>().ToList();

        foreach (Image item in images)
        {
            Color c = item.color;
            c.a = value;
            item.color = c;
        }

        foreach (Text item in texts)
        {
            Color c = item.color;
            c.a = value;
            item.color = c;
        }
    }

    /// <summary>
    /// Starts one DOFade tween per Image and Text, all sharing the same target value, duration dt,
    /// id and ease.
    /// </summary>
    public static void AnimateUi(this GameObject root, float value, float dt, object id, Ease ease = Ease.Linear)
	{
		List<Image> images = root.GetComponentsInChildren<Image>().ToList();
		List<Text> texts = root.GetComponentsInChildren<Text>().ToList();

		foreach (Image item in images)
        {
			item.DOFade(value, dt).SetId(id).SetEase(ease);
		}

		foreach (Text item in texts)
        {
			item.DOFade(value, dt).SetId(id).SetEase(ease);
		}
	}

	public static void SetForSprite(GameObject root, float value)
    {
		List<Renderer> sprites = root.GetComponentsInChildren<Renderer>().ToList();

        foreach (Renderer item in sprites)
        {
			// Only SpriteRenderer and MeshRenderer alpha is changed; other renderer types are left
			// as they are.
			item.SetAlpha(value);
		}
	}

	public static void SetForSpriteAndUi(GameObject root, float value)
	{
		Renderer[] sprites = root.GetComponentsInChildren<Renderer>();
		if(sprites != null)
		{
			foreach(Renderer item in sprites)
			{
				item.SetAlpha(value);
			}
		}

		Image[] images = root.GetComponentsInChildren<Image>();
		if(images != null)
		{
			foreach(Image item in images)
			{
				Color c = item.color;
				c.a = value;
				item.color = c;
			}
		}

		ParticleSystem[] particles = root.GetComponentsInChildren<ParticleSystem>();
		if(particles != null)
		{
			foreach(ParticleSystem item in particles)
			{
				// Emission stays on only above half opacity: 0.6 enables it, while 0.5 or 0
				// disables it.
				item.enableEmission = value > 0.5f;
			}
		}
	}

	public static void AnimateSprite(this GameObject root, float value, float dt, object id, Ease ease = Ease.Linear)
    {
    	// Any exception while setting up the tweens is logged and swallowed; tweens already
    	// started keep running.
    	try
    	{
	        Renderer[] sprites = root.GetComponentsInChildren<Renderer>();

	        if(sprites != null)
	        {
	            foreach (Renderer item in sprites)
	            {
					var r = item;
	                // The getter and setter closures read and write this renderer's alpha, so
	                // DOTween drives it from its current value to value.
	                DOTween.To(() => SpriteExtentions.GetAlpha(r), x => SpriteExtentions.SetAlpha(r, x), value, dt).SetId(id).SetEase(ease);
	            }
	        }
    	}
    	catch(System.Exception e)
        {
    		Sellevo.Core.Logger.LogError("CascadeOpacity::AnimateSprite() - CRASH, " + e.Message);
    	}
    }

	public static void AnimateSpritesAndUi(GameObject root, float value, float dt, object id, Ease ease = Ease.Linear)
    {
        if(root == null)
        {
            Sellevo.Core.Logger.LogError("CascadeOpacity::AnimateSpritesAndUi() - root = null");
            return;
        }

        AnimateSprite(root, value, dt, id, ease);

	    Image[] images = root.GetComponentsInChildren<Image>();
	    if(images != null)
	    {
	        foreach(Image item in images)
	        {
	    	    item.DOFade(value, dt).SetId(id).SetEase(ease);
	        }
	    }

        ParticleSystem[] particles = root.GetComponentsInChildren<ParticleSystem>();
	    if(particles != null)
        {
            foreach(ParticleSystem item in particles)
            {
                // Particles are switched at once, at the start of the fade, rather than over dt.
                item.enableEmission = value > 0.5f;
            }
        }
	}
}
