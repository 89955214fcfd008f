using UnityEngine;
using System;

public class OrthoCameraZoomerNight : OrthoCameraZoomer
{
	[HideInInspector]
	public Boolean IsWorkZoom, IsWorkMove;
	
	// флаги автоматического перемещения камеры
	[HideInInspector]
	public Boolean IsMoveEnableLeftX;
	[HideInInspector]
	public Boolean IsMoveEnableRightX;
	
	[HideInInspector]
	public Boolean IsMoveEnableTopY;
	[HideInInspector]
	public Boolean IsMoveEnableBottomY;
	
	
	/// <summary>
	/// Touch dragging is off until CanMove is set.
	/// </summary>
	public Boolean CanMove = false;
	protected Boolean IsMoveEnableY = false;
	
	public override void Move(Vector2 position, Boolean UseSensitiveAreaRect)
	{
		if(CanMove)
		{
			base.Move(position, UseSensitiveAreaRect);
		}
	}
	
	/// <summary>
	/// Only one direction advances per frame, checked in the order left, right, top, bottom.
	/// </summary>
	protected void LateUpdate()
	{
		if(IsMoveEnableLeftX == true & IsZoom == true & IsEnabled == true)
		{		
			// Steps by the x value the AutomaticToEnd call stored. The flag clears itself once the
			// scene's left edge shows.
			cameraTransform.Translate(new Vector3(this.lastTouchMetrics.x, 0, 0));
			this.IsMoveEnableLeftX = !this.IsContainLeftCamera();
			return;
		}
		
		if(IsMoveEnableRightX == true & IsZoom == true & IsEnabled == true)
		{
			cameraTransform.Translate(new Vector3(this.lastTouchMetrics.x, 0, 0));
			this.IsMoveEnableRightX = !this.IsContainRightCamera();
			return;
		}
		
		
		if(IsMoveEnableTopY == true & IsZoom == true & IsEnabled == true)
		{			
			cameraTransform.Translate(new Vector3(0, this.lastTouchMetrics.y, 0));
			this.IsMoveEnableTopY = !this.IsContainTopCamera();
			return;
		}
		if(IsMoveEnableBottomY == true & IsZoom == true & IsEnabled == true)
		{			
			cameraTransform.Translate(new Vector3(0, this.lastTouchMetrics.y, 0));
			
			this.IsMoveEnableBottomY = !this.IsContainBottomCamera();
			return;
		}
		
		
		
	}
		
	
	
	//////////////////////////////////////////Движения вычисленияи функции
	#region LeftMove
		
	
	//Проверка последнего предела  осмотра камеры
	public Boolean IsContainLeftScreen(Vector2 Point, Single Radius)
	{
		float offset = (Screen.width - SensitiveArea.x)/2;

		// Radius widens the test, so a point within Radius of the area's left edge counts.
		if(Point.x-Radius < offset)
			return true;
		return false;	
	}
	//Функция запуска автоматического цикла для левой границы
	public void AutomaticToEnd_Left()
	{
		// Starting one x direction cancels the other. Vertical flags are left alone, and they wait
		// while x runs.
		this.lastTouchMetrics = new Vector2(-1,0);
		this.IsMoveEnableLeftX = true;
		this.IsMoveEnableRightX = false;
	}
	//Функция остановки автоматического цикла для левой границы
	public void AutomaticToEnd_Left_Stop()
	{
		this.IsMoveEnableLeftX = false;
	}
	#endregion
	
	#region Right Move
	//Проверка последнего предела  осмотра камеры
	public Boolean IsContainRightScreen(Vector2 Point, Single Radius)
	{
		float offset = (Screen.width - SensitiveArea.x)/2;

		if((Point.x + Radius) > (Screen.width - offset))
			return true;
		return false;	
	}
		//Функция запуска автоматического цикла для правой границы
	public void AutomaticToEnd_Right()
	{
		this.lastTouchMetrics = new Vector2(1,0);
		this.IsMoveEnableRightX = true;
		this.IsMoveEnableLeftX = false;
	}
	
	//Функция остановки автоматического цикла для правой границы
	public void AutomaticToEnd_Right_Stop()
	{
		this.IsMoveEnableRightX = false;
	}
	#endregion
	
	
	#region Top
	//Проверка последнего предела  осмотра камеры
	public Boolean IsContainTopScreen(Vector2 Point, Single Radius)
	{
		// Top uses the full screen height, unlike the left and right checks.
		if((Point.y + Radius) > (Screen.height))
			return true;
		return false;	
	}
		//Функция запуска автоматического цикла для верхней границы
	public void AutomaticToEnd_Top()
	{
		this.lastTouchMetrics = new Vector2(0,1);
		
		this.IsMoveEnableTopY = true;
		this.IsMoveEnableBottomY = false;
	}
	
	//Функция остановки автоматического цикла для верхней границы
	public void AutomaticToEnd_Top_Stop()
	{
		this.IsMoveEnableTopY = false;
	}
	#endregion
	
	#region Bottom

	//Проверка последнего предела  осмотра камеры
	public Boolean IsContainBottomScreen(Vector2 Point, Single Radius)
	{	
		// Treats the sensitive area as anchored to the top of the screen.
		if(Point.y - Radius < (Screen.height-SensitiveArea.y))
			return true;
		return false;	
	}
		//Функция запуска автоматического цикла для нижней границы
	public void AutomaticToEnd_Bottom()
	{
		this.lastTouchMetrics = new Vector2(0,-1);
		
		this.IsMoveEnableTopY = false;
		this.IsMoveEnableBottomY = true;
	}
	
	//Функция остановки автоматического цикла для нижней границы
	public void AutomaticToEnd_Bottom_Stop()
	{
		IsMoveEnableBottomY = false;
	}
	#endregion
	
}
