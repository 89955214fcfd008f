/*
 * Lays out tk2d text inside a BoxCollider's width and snaps sprites and texts to whole screen
 * pixels. The wrap helpers take their width limit from the collider's size.x and rewrite
 * textMesh.text and maxChars in place. CorrectPosition converts a world position to pixels, rounds
 * it and converts it back. The scene-level methods gather every parentless Transform and recurse
 * depth-first through the children, either snapping positions or calling tk2d's MakePixelPerfect.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TextFormer
{
    public static void CreateTextFromCollider( ref tk2dTextMesh textMesh, Collider collider )
	{
		if( !( collider is BoxCollider ) )
			return;

		float maxWidth = ( collider as BoxCollider ).size.x;

        textMesh.formatting = true;
        
        // The collider width is converted to font texels. For example, a width of 200 with
        // texelSize.x 0.5 gives a wrap width of 400.
        textMesh.wordWrapWidth = (int)( maxWidth / textMesh.font.texelSize.x );
		textMesh.text = textMesh.FormatText();
		// maxChars is set to the formatted length so the mesh can hold the whole wrapped text.
		textMesh.maxChars = textMesh.text.Length;
	}
	
	public static void CreateTextFromColliderToLink( ref tk2dTextMesh textMesh, Collider collider )
	{
		if( !( collider is BoxCollider ) )
			return;

		float maxWidth = ( collider as BoxCollider ).size.x;

		string[] TextSplit;
		string currText = textMesh.text;
		
		// Splits on '.' instead of on spaces, so each dot-separated piece is treated as an
		// unbreakable word.
		TextSplit = currText.Split( '.' );
		
		textMesh.text = string.Empty;
		
		List<string> toAdd = new List<string>();
		float currWidth = 0f;
		int curIndex = 0;
		
		for( int i = 0; i < TextSplit.Length; i++ )
		{
			if( curIndex == 0 )   
				textMesh.text = TextSplit[i];
			else
				textMesh.text += '.' + TextSplit[i];
	
			// Grows the mesh capacity before measuring, so GetMeshDimensionsForString sees the
			// whole candidate line.
			textMesh.maxChars = textMesh.text.Length + 1;
			
			currWidth = textMesh.GetMeshDimensionsForString( textMesh.text ).x;
			curIndex++;

			if( currWidth > maxWidth )
			{
				curIndex = 0;
			    // Removes only the last piece and keeps its leading '.'. For example, "Ab.Cd" that
			    // overflows becomes "Ab.".
			    textMesh.text = textMesh.text.Substring( 0, textMesh.text.Length - TextSplit[i].Length );
						
				// An empty result means one piece alone is wider than the collider. The error is
				// logged and that piece is dropped, and the next piece starts a fresh line.
				if( textMesh.text.Length == 0 ) //Если первое слово превысило предел, выведем ошибку о невозможности текста
				{
				    Debug.LogError( "Object: " + textMesh.name + " Word: " +  TextSplit[i] + "is a very big! Please change word or change font : " + textMesh.font );
				}
				else
				{
				    toAdd.Add( textMesh.text );
				
				    // Stepping i back retries the piece that overflowed as the first piece of a
				    // new line.
				    i--;		   
				    currWidth =  0f ;
				    
				    textMesh.text = string.Empty ;
				}
			}
		}
		
		if( textMesh.text != string.Empty )
		    toAdd.Add( textMesh.text );
		    
		// Every line except the last gets a trailing newline before the lines are joined again.
		for( int i = 0; i < toAdd.Count - 1; i++ )
		{
			toAdd[ i ] += '\n' ;
		}
		
		textMesh.text = string.Empty;
		for( int i = 0; i < toAdd.Count; i++ )
		{
			textMesh.text += toAdd[i];
		    textMesh.maxChars = textMesh.text.Length + 1;
		}		
	}
	
	public static Vector3 CorrectTextPosition( tk2dTextMesh text, Vector3 pos, Camera cam )
	{
	    if( text == null )
	        return pos;
	        
	    return CorrectPosition( text.gameObject, pos, cam );
	}
	
	public static Vector3 CorrectSpritePosition( tk2dBaseSprite sprite, Vector3 pos, Camera cam )
	{
	    if( sprite == null )
	        return pos;
	        
	    return CorrectPosition( sprite.gameObject, pos, cam );
	}
	
	public static Vector3 CorrectPosition( GameObject sprite, Vector3 pos, Camera cam )
	{
	   // The position is returned as is when there is no camera, when a perspective camera sits at
	   // the same z, when there is no object, or when the object has no MeshRenderer.
	   if( cam == null || ( cam != null && !cam.isOrthoGraphic && cam.transform.position.z == pos.z) )
		  return pos;
	   if( sprite == null )
		  return pos;
	   if( sprite.GetComponent<MeshRenderer>() == null )
		  return pos;
	   Vector2 pixels = CMHelper.returnPixelsFromUnitsInDepthPrecise( cam, pos.x, pos.y, pos.z );
	   Vector2 new_pixel = pixels;
	   float x = 0f;
	   float y = 0f;
	   
	   //go to low bounds
	   new_pixel = new Vector2( Mathf.Ceil( pixels.x ), Mathf.Floor( pixels.y ) );
	   
	   Vector3 size = sprite.GetComponent<MeshRenderer>().bounds.size;
	   
	   
	   Bounds bounds = new Bounds( sprite.GetComponent<MeshRenderer>().bounds.center, size );
	   
	   Vector3 offsetVector = sprite.transform.position - bounds.min;
	   // This is the distance from the pivot to the bounds' minimum corner, measured in pixels,
	   // and it decides whether a half-pixel shift is added.
	   Vector2 pixelsSize = CMHelper.returnSizeInPixelsFromUnitsInDepthPrecise( cam, offsetVector.x, offsetVector.y, sprite.transform.position.z );
	   if( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
	   {
	       // On Windows the shift applies when twice the size rounds to an even number. For
	       // example, 10 pixels gives 20, so x becomes -0.5.
	       if( Mathf.RoundToInt( pixelsSize.x * 2 ) % 2 == 0 )
	           x = -0.5f;
	           
	       if( Mathf.RoundToInt( pixelsSize.y * 2 ) % 2 == 0 )
	           y = 0.5f;
	   
	   }
	   else if( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
	   {
	       // On macOS, iOS and Android the parity test is reversed. For example, 10.5 pixels gives
	       // 21, which is odd, so x becomes -0.5. Other platforms get no shift.
	       if( Mathf.RoundToInt( pixelsSize.x * 2 ) % 2 != 0 )
	           x = -0.5f;
	           
	       if( Mathf.RoundToInt( pixelsSize.y * 2 ) % 2 != 0 )
	           y = 0.5f;
	   }
	   return CMHelper.returnUnitsFromPixelsInDepth( cam, new_pixel.x + x, new_pixel.y + y, pos.z );
	}
	
	public static void CorrectScene( bool sprites, bool texts )
	{
	    //find all roots
	    Transform[] transforms = ( Transform[] )Object.FindObjectsOfType( typeof( Transform ) );
        List<GameObject> Roots = new List<GameObject>();
        for( int i = 0; i < transforms.Length; i++ )
        {
            // A Transform with no parent is a root of the hierarchy, so each hierarchy is visited
            // once.
            if( transforms[ i ].root == transforms[ i ] && transforms[ i ].parent == null )
                Roots.Add( transforms[ i ].gameObject );
        }
        
        for( int i = 0; i < Roots.Count; i+=1 )
        {
            CorrectObjectRec( Roots[ i ], sprites, texts );
        }
	}
	
	public static void CorrectObjectRec( GameObject root )
	{
	   CorrectObjectRec( root, true, true );
	}
	
	public static void CorrectObjectRec( GameObject root, bool sprites, bool texts )
	{
	   // The sprite branch wins when an object has both components. A sprite with the sprites flag
	   // off falls through to the text check.
	   if( root.Sprite() != null && sprites )
	   {
	       root.transform.position = CorrectPosition( root, root.transform.position , root.Sprite().GetCamera() );
	   }
	   else if( root.Text() != null && texts )
	   {
	       root.transform.position = CorrectPosition( root, root.transform.position , root.Text().GetCamera() );
	   }
	   
	   // Children are always visited, whether or not this object was changed.
	   for( int i = 0; i < root.transform.childCount; i++ )
	   {
	       CorrectObjectRec( root.transform.GetChild( i ).gameObject , sprites, texts );
	   }
	}
	
	public static void CorrectObjectsInactiveRec( GameObject root, bool sprites, bool texts )
	{
	   if( root.Sprite() != null && sprites )
	   {
	       root.transform.position = CorrectPosition( root, root.transform.position , root.Sprite().GetCamera() );
	   }
	   else if( root.Text() != null && texts )
	   {
	       root.transform.position = CorrectPosition( root, root.transform.position , root.Text().GetCamera() );
	   }
	   // The children go through CorrectObjectRec, so only this root is handled by this method's
	   // own branches.
	   for( int i = 0; i < root.transform.childCount; i++ )
	   {
	       CorrectObjectRec( root.transform.GetChild( i ).gameObject , sprites, texts );
	   }
	}
	
	public static void MakeScenePixelPerfect( bool sprites, bool texts )
	{
	    //find all roots
	    Transform[] transforms = ( Transform[] )Object.FindObjectsOfType( typeof( Transform ) );
        List<GameObject> Roots = new List<GameObject>();
        for( int i = 0; i < transforms.Length; i++ )
        {
            if( transforms[ i ].root == transforms[ i ] && transforms[ i ].parent == null )
                Roots.Add( transforms[ i ].gameObject );
        }
        
        for( int i = 0; i < Roots.Count; i++ )
        {
            MakePixelPerfectRec( Roots[ i ], sprites, texts );
        }
	}
	
	public static void MakePixelPerfectRec( GameObject root, bool sprites, bool texts )
	{
	   if( root.Sprite() != null && sprites )
	   {
	       root.Sprite().MakePixelPerfect();
	       
	   }
	   else if( root.Text() != null && texts )
	   {
	       root.Text().MakePixelPerfect();
	       // Commit comes after MakePixelPerfect so the text mesh is rebuilt with the new
	       // settings.
	       root.Text().Commit();
	   }
	   
	   for( int i = 0; i < root.transform.childCount; i++ )
	   {
	       MakePixelPerfectRec( root.transform.GetChild( i ).gameObject , sprites, texts );
	   }
	}
	
	public static void MakeScenePixelPerfect( bool sprites, bool texts , Camera inside )
	{
	    //find all roots
	    Transform[] transforms = ( Transform[] )Object.FindObjectsOfType( typeof( Transform ) );
        List<GameObject> Roots = new List<GameObject>();
        for( int i = 0; i < transforms.Length; i++ )
        {
            if( transforms[ i ].root == transforms[ i ] && transforms[ i ].parent == null )
                Roots.Add( transforms[ i ].gameObject );
        }
        
        for( int i = 0; i < Roots.Count; i++ )
        {
            MakePixelPerfectRec( Roots[ i ], sprites, texts, inside );
        }
	}
	
	public static void MakePixelPerfectRec( GameObject root, bool sprites, bool texts, Camera inside )
	{
	   // Only objects drawn by the given camera are changed, but the children of skipped objects
	   // are still visited.
	   if( root.Sprite() != null && sprites && root.Sprite().viewCamera == inside )
	   {
	       root.Sprite().MakePixelPerfect();
	       
	   }
	   else if( root.Text() != null && texts && root.Text().viewCamera == inside )
	   {
	       root.Text().MakePixelPerfect();
	       root.Text().Commit();
	   }
	   
	   for( int i = 0; i < root.transform.childCount; i++ )
	   {
	       MakePixelPerfectRec( root.transform.GetChild( i ).gameObject , sprites, texts, inside );
	   }
	}
}
