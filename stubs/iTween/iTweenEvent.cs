// Stand-in for the iTween plug-in: iTweenEvent, a named tween set up on a GameObject and started by Play.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts its tween on Start when playAutomatically is set: Play copies values, replaces a path
/// name with that iTweenPath's nodes, adds delay to any delay already given, and calls the iTween
/// method that matches type.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
	public enum TweenType
	{
		AudioTo, ColorTo, MoveBy, MoveTo, RotateAdd, RotateBy, RotateTo,
		ScaleFrom, ScaleTo, ShakePosition, ShakeRotation, ValueTo
	}

	public string tweenName = "";
	public bool playAutomatically;
	public float delay;
	public TweenType type = TweenType.MoveTo;
	// The tween's iTween arguments; a "path" given as a string names an iTweenPath, read when played.
	public Hashtable values = new Hashtable();

	public static iTweenEvent GetEvent(GameObject obj, string tweenName)
	{
		foreach (iTweenEvent e in obj.GetComponents<iTweenEvent>())
			if (e.tweenName == tweenName)
				return e;
		throw new ArgumentException("No iTweenEvent named '" + tweenName + "' on GameObject " + obj.name);
	}

	void Start()
	{
		if (playAutomatically)
			Play();
	}

	public void Play()
	{
		Hashtable h = (Hashtable)values.Clone();
		if (h["path"] is string pathName)
			h["path"] = iTweenPath.GetPath(pathName);
		if (delay > 0f)
			h["delay"] = delay + (h.Contains("delay") ? Convert.ToSingle(h["delay"], CultureInfo.InvariantCulture) : 0f);
		switch (type)
		{
			case TweenType.AudioTo: iTween.AudioTo(gameObject, h); break;
			case TweenType.ColorTo: iTween.ColorTo(gameObject, h); break;
			case TweenType.MoveBy: iTween.MoveBy(gameObject, h); break;
			case TweenType.MoveTo: iTween.MoveTo(gameObject, h); break;
			case TweenType.RotateAdd: iTween.RotateAdd(gameObject, h); break;
			case TweenType.RotateBy: iTween.RotateBy(gameObject, h); break;
			case TweenType.RotateTo: iTween.RotateTo(gameObject, h); break;
			case TweenType.ScaleFrom: iTween.ScaleFrom(gameObject, h); break;
			case TweenType.ScaleTo: iTween.ScaleTo(gameObject, h); break;
			case TweenType.ShakePosition: iTween.ShakePosition(gameObject, h); break;
			case TweenType.ShakeRotation: iTween.ShakeRotation(gameObject, h); break;
			case TweenType.ValueTo: iTween.ValueTo(gameObject, h); break;
		}
	}
}
