/*
 * Abstract base for components that place an object by pixel size, unit size, position, depth
 * layer and a reference camera, running in edit mode as well as play mode. Each property setter
 * stores its backing field and then calls an abstract hook that a subclass implements, so
 * assignments must go through the properties to keep the object in step. previousTransform and
 * previousScale hold last-seen transform values that a subclass's Update compares against the live
 * transform.
 */
using UnityEngine;


[ExecuteInEditMode]
public abstract class Positioner: MonoBehaviour {
	
	public Vector2 PixelSize
	{
		get { return _PixelSize;}
		set { _PixelSize = value; UpdatePixelSize();}
	}
	/// <summary>
	/// Protected and without SerializeField, so Unity does not save this value or the unit size and
	/// position below. They return to zero on reload, while the depth, the flags and the camera are
	/// kept.
	/// </summary>
	protected Vector2 _PixelSize = Vector2.zero;
	
	public Vector2 UnitySize
	{
		get { return _UnitySize;}
		set { _UnitySize = value; UpdateUnitySize();}
	}
	protected Vector2 _UnitySize = Vector2.zero;
	
	public Vector2 Position{
		get { return _Position;}
		set { _Position = value; ReCalculateTransformPosition();}
	}
	protected Vector2 _Position = Vector2.zero;
	
	/// <summary>
	/// Unlike the other setters, this one triggers no recalculation. A new value only matters when
	/// other code next reads it.
	/// </summary>
	public bool roundLayerToInt
	{
		get {return _roundLayerToInt;}
		set {_roundLayerToInt = value;}
	}
	
	public float depthLayer
	{
		get {return _depthLayer;}
		set { _depthLayer = value; ReCalculateDepth();}
	}
	
	public bool autoPixelPerfect
	{
		get {return _autoPixelPerfect;}
		// Toggling the flag recalculates depth; it does not call DoMakePixelPerfect itself.
		set { _autoPixelPerfect = value; ReCalculateDepth();}
	}
	
	[SerializeField] protected bool _autoPixelPerfect;
	
	[SerializeField] protected float _depthLayer;
	
	[SerializeField] protected bool _roundLayerToInt = true;
	
	public Camera RepresentCamera
	{
		get {return _representCamera;}
		set { 
			_representCamera = value; 
			// The field is stored even when null, but a null or destroyed camera converts to false
			// and skips ReCalculateCamera.
			if (_representCamera) ReCalculateCamera();
			}
	}
	
	[SerializeField] protected Camera _representCamera;
	
	public abstract void Init();
	public abstract void DoMakePixelPerfect();
	
	#region Update_Logic_Sys
	
	/// <summary>
	/// Starting at zero position and unit scale means an object placed or scaled otherwise differs
	/// on the first comparison.
	/// </summary>
	protected Vector3 previousTransform = Vector3.zero;
	protected Vector3 previousScale = Vector3.one;
	
	protected abstract void ReCalculateTransformPosition();
	protected abstract void ReCalculatePixelPosition();
	protected abstract void ReCalculateUnitySize();
	protected abstract void ReCalculateDepth();
	protected abstract void ReCalculateCamera();
	
	#endregion
	
	public abstract Camera VerifyCamera();
	public abstract void UpdateComponent();
	
	protected abstract void CorrectionPositionFromTransform();
	
	public abstract void UpdateFromOutside();
	
	protected abstract void UpdatePixelSize();
	protected abstract void UpdateUnitySize();
	
	protected abstract void CorrectionScaleFromEditor();
}
