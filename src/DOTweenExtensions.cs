/*
 * Adds a tween that moves another tweener's timeScale to endValue over time seconds.
 */
using UnityEngine;
using DG.Tweening;



public static class DOTweenExtensions{

	public static Tweener DOTimeScale(this Tweener tween, float endValue, float time) {
		return DOTween.To(() => tween.timeScale, x => tween.timeScale = x, endValue, time);
	}
}
