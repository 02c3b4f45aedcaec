// Stand-in for DOTween: a small working replacement of the tweens that UIManager.ShowAddDiamond
// calls. Tweens move and fade over their seconds as frames pass, eased, then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuint }

	public delegate void TweenCallback ();

	public class Tweener
	{
		internal Action<float> apply;
		internal float duration, elapsed;
		Ease ease;
		TweenCallback onComplete;
		public Tweener SetEase (Ease ease)
		{
			this.ease = ease;
			return this;
		}
		public Tweener OnComplete (TweenCallback action)
		{
			onComplete = action;
			return this;
		}
		// False once done.
		internal bool Step ()
		{
			float t = Math.Min (1f, (elapsed += Time.deltaTime) / duration);
			// With no SetEase call a tween here eases linearly, the enum's first member, whereas
			// DOTween's default ease is OutQuad.
			apply (ease == Ease.InQuint ? t * t * t * t * t : t);
			if (t >= 1f)
				onComplete?.Invoke ();
			return t < 1f;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMoveY (this Transform target, float endValue, float duration)
		{
			float start = target.localPosition.y;
			return TweenRunner.Play (duration, t => target.localPosition = new Vector3 (target.localPosition.x, start + (endValue - start) * t, target.localPosition.z));
		}
		public static Tweener DOColor (this Graphic target, Color endValue, float duration)
		{
			Color start = target.color;
			return TweenRunner.Play (duration, t => target.color = Color.Lerp (start, endValue, t));
		}
	}

	// Kept across scene loads; steps every tween each frame.
	class TweenRunner : MonoBehaviour
	{
		static TweenRunner runner;
		List<Tweener> tweens = new List<Tweener> ();
		internal static Tweener Play (float duration, Action<float> apply)
		{
			if (runner == null || runner.gameObject.destroyed) {
				runner = new GameObject ("[DOTween]").AddComponent<TweenRunner> ();
				DontDestroyOnLoad (runner.gameObject);
			}
			Tweener tween = new Tweener { duration = duration, apply = apply };
			runner.tweens.Add (tween);
			return tween;
		}
		void Update ()
		{
			foreach (Tweener tween in tweens.ToArray ())
				if (!tween.Step ())
					tweens.Remove (tween);
		}
	}
}
