/*
 * Builds the node lists of an iTweenPath in one of two ways: a jittered path between two points,
 * optionally with y kept in a band, or a path that leaves a point, wanders at random and returns.
 * Each method renames the path, replaces its nodes, sets nodeCount and marks the path initialized.
 */
using UnityEngine;

public static class PathCreator {
	
	#region quest zone path creation
	public static void CreatePath(ref iTweenPath iTP, string name, Vector3 From, Vector3 To, int muchPoints) {
		// If renaming to name_Path throws, a name with a random-number suffix is tried instead.
		try {iTP.reName(string.Empty, name + "_Path");}
		catch {iTP.reName(string.Empty, name + "_Path_" + Random.value.GetHashCode());}
		Vector3[] points = new Vector3 [muchPoints];
		points[0] = From;
		points[muchPoints-1] = To;
		// muchPoints must be at least 2. breakDist is the x/y length of one segment: From (0,0) to
		// (10,0) with 6 points gives 2, so point 1 starts at (2,0) and moves by up to 2 in x and 1
		// in y.
		float breakDist = Vector2.Distance(points[0], points[muchPoints-1])/(muchPoints-1);
		for (int i = 1; i < muchPoints-1; ++i) {
			points[i] = Vector3.Lerp(points[0], points[muchPoints-1], i*(1.0f/(muchPoints-1)));
			// Interior points take To.z, while the two endpoints keep their own z.
			points[i] = new Vector3(points[i].x + Random.Range(-breakDist, breakDist),
			                        points[i].y + Random.Range(-breakDist, breakDist)/2,
			                        To.z);
		}
		iTP.nodes.Clear();
		iTP.nodeCount = muchPoints;
		for (int i = 0; i < points.Length; i++) {
			iTP.nodes.Add(points[i]);
		}
		iTP.initialized = true;
	}
	public static void CreatePath(ref iTweenPath iTP, string name, Vector3 From, Vector3 To, int muchPoints,float yAreaMin,float yAreaMax) {
		try {iTP.reName(string.Empty, name + "_Path");}
		catch {iTP.reName(string.Empty, name + "_Path_" + Random.value.GetHashCode());}
		Vector3[] points = new Vector3 [muchPoints];
		points[0] = From;
		points[muchPoints-1] = To;
		float breakDist = Vector2.Distance(points[0], points[muchPoints-1])/(muchPoints-1);
		for (int i = 1; i < muchPoints-1; ++i) {
			points[i] = Vector3.Lerp(points[0], points[muchPoints-1], i*(1.0f/(muchPoints-1)));
			// Only y is limited to the band; x can still stray by up to breakDist.
			points[i] = new Vector3(points[i].x + Random.Range(-breakDist, breakDist),
			                        Mathf.Clamp( // use clamp to check y-axis
	                        			points[i].y + Random.Range(-breakDist, breakDist)/2, yAreaMin, yAreaMax),
			                        To.z);
		}
		iTP.nodes.Clear();
		iTP.nodeCount = muchPoints;
		for (int i = 0; i < points.Length; i++) {
			iTP.nodes.Add(points[i]);
		}
		iTP.initialized = true;
	}
	#endregion
	
	#region anti-click path creation
	public static void CreatePathForAntiClick(ref iTweenPath iTP, string name,
	                                          int muchPoints, float amplituda,
	                                          Vector3 source)
	{
		try {iTP.reName(string.Empty, name + "_Path");}
		catch {iTP.reName(string.Empty, name + "_Path_" + Random.value.GetHashCode());}
		iTP.nodes.Clear();
		iTP.nodeCount = muchPoints;
		iTP.nodes.Add(source);
		iTP.initialized = true;
		// Interior nodes are random offsets of up to amplituda around the origin at source.z, not
		// around source, and the path starts and ends at source.
		for (int i = 1; i < muchPoints-1; i++) {
			iTP.nodes.Add(new Vector3(Randomizer.GetRandValue(-amplituda, amplituda),
	                          Randomizer.GetRandValue(-amplituda, amplituda),
	                          source.z));
		}
		iTP.nodes.Add(source);
	}
	#endregion
}
