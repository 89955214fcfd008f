/*
 * Extension helpers used across the game: string parsing that falls back to defaults, getters and
 * colour setters for tk2d sprites, tk2d text meshes and MovieClipBehaviour, and alpha toggles that
 * act on whichever of those a GameObject carries. There are also a root Window lookup and small
 * list, index, camera and random-order utilities. Most setters return the object or component so
 * calls can be chained. The helpers that call GetComponent and then write to the result need that
 * component to be present.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Extensions {
    /// <summary>
    /// Quadrant labels returned by GetQuadransFromAngle for angles in degrees.
    /// </summary>
    public enum Quadrans {
        FIRST, SECOND, THIRD, FOURTH
    }

    /// <summary>
    /// Returns 0 when the string is null or not an integer, so a parsed 0 and a failure look the
    /// same.
    /// </summary>
    public static int TryGetInt(this String str) {
        int sprite;
        Int32.TryParse(str, out sprite);
        return sprite;
    }

    /// <summary>
    /// Same fallback to 0 on failure; parsing follows the current culture's number format.
    /// </summary>
    public static float TryGetFloat(this String str) {
        float sprite;
        float.TryParse(str, out sprite);
        return sprite;
    }

    /// <summary>
    /// Accepts true or false in any letter case; anything else gives false.
    /// </summary>
    public static bool TryGetBool( this String str ) {
        bool sprite = false;
        
        Boolean.TryParse( str, out sprite );

        return sprite;
    }

    public static tk2dSprite TryGetSprite( this GameObject obj ) {
        return obj.GetComponent<tk2dSprite>();
    }

    public static tk2dSprite Sprite(this GameObject obj) {
        return obj.GetComponent<tk2dSprite>();
    }

    public static tk2dSprite WhiteSprite( this GameObject obj ) {
        tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
        sprite.color = Color.white;
        return sprite;
    }

    public static tk2dSprite BlackSprite( this GameObject obj ) {
        tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
        sprite.color = Color.black;
        return sprite;
    }

    public static tk2dSprite ClearSprite( this GameObject obj ) {
        tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
        sprite.color = Color.clear;
        return sprite;
    }

    public static tk2dSprite TransparentSprite( this GameObject obj ) {
        tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
        // White with zero alpha, unlike Color.clear, which is black with zero alpha.
        sprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
        return sprite;
    }

    public static MovieClipBehaviour FlashSprite( this GameObject obj ) {
        MovieClipBehaviour sprite = obj.GetComponent<MovieClipBehaviour>();
        return sprite;
    }

    public static MovieClipBehaviour TransparentFlashSprite( this GameObject obj ) {
        MovieClipBehaviour sprite = obj.GetComponent<MovieClipBehaviour>();
        // Only the movie clip's alpha changes; FlashSprite alone changes nothing.
        sprite.movieClip.alpha = 0.0f;
        return sprite;
    }

    public static MovieClipBehaviour WhiteFlashSprite( this GameObject obj ) {
        MovieClipBehaviour sprite = obj.GetComponent<MovieClipBehaviour>();
        sprite.movieClip.alpha = 1.0f;
        return sprite;
    }

    public static tk2dTextMesh Text(this GameObject obj) {
        return obj.GetComponent<tk2dTextMesh>();
    }

    public static tk2dTextMesh WhiteText(this GameObject obj) {
        tk2dTextMesh text = obj.GetComponent<tk2dTextMesh>();
        text.color = Color.white;
        // Commit pushes the new colour into the text mesh.
        text.Commit();
        return text;
    }

    public static tk2dTextMesh TransparentText(this GameObject obj) {
        tk2dTextMesh text = obj.GetComponent<tk2dTextMesh>();
        text.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        text.Commit();
        return text;
    }

    /// <summary>
    /// Sets alpha to 1 on the first of tk2dBaseSprite, tk2dTextMesh or MovieClipBehaviour found, in
    /// that order, keeping RGB; an object with none of them is returned unchanged.
    /// </summary>
    public static GameObject OneAlpha(this GameObject obj) {
        tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
        if (sprite != null) {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
            return obj;
        }
        tk2dTextMesh text = obj.GetComponent<tk2dTextMesh>();
        if (text != null) {
            text.OneAlpha();
            return obj;
        }
        MovieClipBehaviour mc = obj.GetComponent<MovieClipBehaviour>();
        if ( mc != null ) {
            mc.movieClip.alpha = 1.0f;
            return obj;
        }
        return obj;
    }

    public static GameObject ZeroAlpha( this GameObject obj ) {
        tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
        if (sprite != null) {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.0f);
            return obj;
        }
        tk2dTextMesh text = obj.GetComponent<tk2dTextMesh>();
        if (text != null) {
            text.ZeroAlpha();
            return obj;
        }
        MovieClipBehaviour mc = obj.GetComponent<MovieClipBehaviour>();
        if ( mc != null ) {
            mc.movieClip.alpha = 0.0f;
            return obj;
        }
        return obj;
    }

    public static GameObject Transparent(this GameObject obj) {
        return obj.ZeroAlpha();
    }

    public static GameObject White( this GameObject obj ) {
        // RGB is kept and only alpha becomes 1.
        return obj.OneAlpha();
    }

    public static tk2dTextMesh OneAlpha(this tk2dTextMesh obj) {
        tk2dTextMesh text = obj;
        // Both color and color2 get the new alpha so the whole text changes, then Commit rebuilds
        // the mesh.
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1.0f);
        text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, 1.0f);
        text.Commit();
        return text;
    }

    public static tk2dTextMesh ZeroAlpha(this tk2dTextMesh obj) {
        tk2dTextMesh text = obj;
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
        text.color2 = new Color(text.color2.r, text.color2.g, text.color2.b, 0.0f);
        text.Commit();
        return text;
    }

    public static void MakePixelPerfect(this GameObject obj) {
        // Recurses through every child; on each object a tk2dSprite takes precedence over a
        // tk2dTextMesh, and a null object ends that branch.
        if (obj != null) {
            if (obj.Sprite() != null) {
                obj.Sprite().MakePixelPerfect();
            } else if (obj.Text() != null) {
                obj.Text().MakePixelPerfect();
            }
            for (int i = 0; i < obj.transform.childCount; i++) {
                obj.transform.GetChild(i).gameObject.MakePixelPerfect();
            }
        }
    }

    public static Window Window(this GameObject obj) {
        // transform.root is the topmost ancestor, or the object itself when it has no parent, so
        // this returns the Window on the hierarchy's top object.
        if(obj.transform.root != null) {
            return obj.transform.root.GetComponent<global::Window>();
        }
        return obj.GetComponent<global::Window>();
    }


    public static DeviceInput IsHereDeviceInput(this GameObject obj) {
        // Get-or-add: returns the existing DeviceInput or attaches a new one.
        DeviceInput input = obj.GetComponent<DeviceInput>();
        if (input == null) {
            input = obj.AddComponent<DeviceInput>();
        }
        return input;
    }

    // List-specific

    public static List<T> SwapElement<T>(this List<T> list, int i1, int i2)
    {
        // Swaps in place and returns the same list for chaining; equal indexes leave it as it is.
        T swapper = list[i1];
        list[i1] = list[i2];
        list[i2] = swapper;
        return list;
    }

    // Others

    public static Quadrans GetQuadransFromAngle(float alpha) {
        // Example: 45 gives FIRST, 180 SECOND, -45 FOURTH and -135 THIRD; angles outside -180 to
        // 180 fall back to FIRST.
        if(alpha >=0 && alpha < 90) {
            return Quadrans.FIRST;
        }else
            if(alpha >= 90 && alpha <=180) {
                return Quadrans.SECOND;
            }else
                if(alpha < 0 && alpha >= -90 ) {
                    return Quadrans.FOURTH;
                }else
                    if(alpha < -90 && alpha >=-180) {
                        return Quadrans.THIRD;
                    }
        return Quadrans.FIRST;
    }
}

 public static class IndexFinder
 {
     public static int FindIndex<T>(this T[] arr, T val)
     {
         // Linear search calling Equals on each element, so elements before a match must be
         // non-null; returns -1 when the value is absent.
         for (int i = 0; i < arr.Length; i++)
         {
             if (arr[i].Equals(val))
                 return (i);
         }
         return (-1);
     }

     public static int FindIndex<T>(this List<T> list, T val)
     {
         for (int i = 0; i < list.Count; i++)
         {
             if (list[i].Equals(val))
                 return (i);
         }
         return (-1);
     }

     public static int FindLastIndex<T>(this T[] container, T val)
     {
         // Searches from the end, so with repeated values it returns the highest index.
         for (int i = container.Length - 1; i >= 0; i--)
         {
             if (container[i].Equals(val))
                 return (i);
         }
         return (-1);
     }

     public static int FindLastIndex<T>(this List<T> container, T val)
     {
         for (int i = container.Count - 1; i >= 0; i--)
         {
             if (container[i].Equals(val))
                 return (i);
         }
         return (-1);
     }
 }

 public static class GenericTooer
 {
     public static P[] DictionaryValueToArray<T, P>(this Dictionary<T /* KeyType */, P /* ValueType */> dict)
     {
         // Values are copied in the dictionary's enumeration order.
         P[] mass = new P[dict.Count];
         int i = 0;
         foreach (var pair in dict)
         {
             mass.SetValue(pair.Value, i);
             ++i;
         }
         return mass;
     }
 }


 /*
 * Cameras Finder returns cameras with specific properties
 */

 public static class CamerasFinder
 {
     public static Camera ActiveCamera() 
     {
         // Returns the first enabled camera in Camera.allCameras order, or null when there is
         // none.
         foreach (var cam in Camera.allCameras)
         {
             if (cam.enabled == true)
                 return cam;
         }
         return null;
     }

     public static Camera FirstCamera() 
     {
         Camera cam = null;
         // Keeps the camera with the smallest z position; for example, cameras at z -10 and -5
         // give the one at -10, and ties keep the earlier one.
         foreach (var temp in Camera.allCameras)
         {
             if (cam == null)
                 cam = temp;
             if (temp.transform.position.z < cam.transform.position.z)
                 cam = temp;
         }
         return cam;
     }

 }

 /*
 * Random generates random numbers without repeating. Order of array in final means order of 
 * random numbers.
 */

 public static class Randomizer
 {
     /// <summary>
     /// One shared generator, so repeated calls draw from the same sequence instead of reseeding.
     /// </summary>
     static System.Random rand = new System.Random();

     // ONLY for random number generation by [begin,end) scheme!
     public static int[] CreateRandomOrder(int begin, int end)
     {
         // Example: begin 3 and end 6 fill [3,4,5], then each slot swaps with a random slot,
         // giving for instance [5,3,4]; every value appears once.
         int size = System.Math.Abs(end - begin);
         int[] mass = new int[size];

         int i = 0, j = 0;

         for (i = begin, j = 0; i < end; i++, j++)
         {
             mass.SetValue(i, j);
         }
         for (i = 0; i < size; i++)
         {
             Swap(ref mass[i], ref mass[rand.Next(0, size)]);
         }
         return mass;
     }

     // ORDINARY [,) - range random generator. Same as Unity's Random.Range(,) 
     public static int GetRandValue(int begin, int end)
     {
         return UnityEngine.Random.Range(begin, end);
     }

     // ORDINARY [,) - range random generator. Same as Unity's Random.Range(,) 
     public static float GetRandValue(float begin, float end)
     {
         return UnityEngine.Random.Range(begin, end);
     }

     public static void Swap(ref int i, ref int j)
     {
         // Swaps by addition and subtraction. When both refs point to the same element, their
         // values are equal and this early return keeps it, since the arithmetic would otherwise
         // zero it. Example: i=2, j=5 gives i=7, j=2, then i=5.
         if (i == j)
             return;

         i = i + j;
         j = i - j;
         i = i - j;
     }

 }
