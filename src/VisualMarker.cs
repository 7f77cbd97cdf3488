/*
 * Measures the footprint radius of a tagged object's largest mesh and draws a ring of short dashes
 * at that radius. CreateMarker builds or reuses a marker object and gives it a fresh ring mesh. It
 * then reports marker, size and height through OnMarkerCreationFinished. UpdateMarker only resizes
 * or hides an existing marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VisualMarker {

	Transform _target;

	public static event MarkerCreationFinishedEventHandler OnMarkerCreationFinished;
	public delegate void MarkerCreationFinishedEventHandler (GameObject marker, float size, float height);

	public float GetMarkersize(Transform target){ // after the bounds problem
		Mesh targetMesh = GetCorrectMesh(target);
		if(targetMesh == null){
			return 0; }
		return CalculateMaxdistVertex(targetMesh);
	}

	/// <summary>
	/// Height is the Y extent of the chosen mesh's bounds; both results are 0 when no mesh
	/// qualifies.
	/// </summary>
	public float GetMarkersize(Transform target, out float height){ // after the bounds problem
		Mesh targetMesh = GetCorrectMesh(target);
		if(targetMesh == null){
			height = 0; return 0; }
		height = targetMesh.bounds.size.y;
		return CalculateMaxdistVertex(targetMesh);
	}

	/// <summary>
	/// Returns the largest horizontal distance from the mesh origin among vertices below y 0.3 in
	/// mesh space. Vertices (1,0,1) and (0,0.1,2) give 2, and (3,0.5,0) is skipped. A mesh with no
	/// low vertex gives 0.
	/// </summary>
	float CalculateMaxdistVertex(Mesh targetMesh){
		float locMarkerSqrSize = 0;
		float locVertexDist = 0;
		for (int i = targetMesh.vertices.Length-1; i > -1; i--) {
			if(targetMesh.vertices[i].y < 0.3f){
				locVertexDist = ((new Vector2(targetMesh.vertices[i].x,targetMesh.vertices[i].z)).sqrMagnitude);
				if(locVertexDist > locMarkerSqrSize){
					locMarkerSqrSize = locVertexDist;
				}
			}
		}
		return Mathf.Sqrt(locMarkerSqrSize);
	}

	/// <summary>
	/// Takes meshes under target whose nearest furniture- or accessoire-tagged ancestor, counting
	/// the object itself, is target, so nested tagged objects' meshes are left out.
	/// </summary>
	public Mesh GetCorrectMesh(Transform target){
		List<Mesh> meshList = new List<Mesh>();
		MeshFilter[] filterList = target.GetComponentsInChildren<MeshFilter>();
		SkinnedMeshRenderer[] renderList = target.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = filterList.Length-1; i > -1; i--) {
			if(IsControlledByTargetTransform(target, filterList[i].transform)){
				meshList.Add(filterList[i].sharedMesh);
			}
		} for (int i = renderList.Length-1; i > -1; i--) {
			if(IsControlledByTargetTransform(target, renderList[i].transform)){
				meshList.Add(renderList[i].sharedMesh);
			}
		}
		return FindLargestMesh(meshList);
	}

	/// <summary>
	/// A flat mesh has zero volume and is never picked; an empty list gives null.
	/// </summary>
	Mesh FindLargestMesh(List<Mesh> listToSort){
		Mesh locMesh = null;
		float largestVolume = 0;
		float locVolume = 0;
		foreach (Mesh testMesh in listToSort) {
			locVolume = testMesh.bounds.size.x*testMesh.bounds.size.y*testMesh.bounds.size.z;
			if(locVolume > largestVolume){
				locMesh = testMesh;
				largestVolume = locVolume;
			}
		}
		return locMesh;
	}

	bool IsControlledByTargetTransform(Transform target, Transform toCheck){
		if( target == FindTaggedAncestor(toCheck)){
			return true;
		} else {
			return false;
		}
	}
	
	Transform FindTaggedAncestor(Transform _transform){
		// Without a tagged ancestor the result is null, which does not match the target.
		if(_transform.gameObject.CompareTag(ObjectDraggerInfo.furnitureTag) || _transform.gameObject.CompareTag(ObjectDraggerInfo.accessoireTag)){
			return _transform;
		} else if(_transform.parent != null){
			return FindTaggedAncestor(_transform.parent);
		} else {
			return null;
		}
	}

	public void CreateMarker(Transform target, GameObject marker){
		float locMarkerHeight = 0f; float locMarkerSize = 0f;
		locMarkerSize = GetMarkersize(target,out locMarkerHeight); // after the bounds problem
		// A size of 0 means no mesh was found: no marker, no event.
		if(locMarkerSize <= 0){ return; }
		if (locMarkerSize > 100f){
			locMarkerSize = 100f;
		}
		MeshFilter locMeshFilter;MeshRenderer locMeshRenderer;
		// A new marker gets the marker tag and layer, no shadows, and a material built from
		// GetShaderCode with the marker texture; a given marker has its old ring mesh destroyed
		// instead.
		if(marker == null){
			GameObject locMarker = new GameObject("marker");
			locMarker.tag = ObjectDraggerInfo.markerTag; locMarker.layer = ObjectDraggerInfo.markerLayer;
			locMeshFilter= locMarker.AddComponent<MeshFilter>();
			locMeshRenderer = locMarker.AddComponent<MeshRenderer>();
			locMeshRenderer.receiveShadows = false;
			locMeshRenderer.castShadows = false;
			locMeshRenderer.material = new Material(GetShaderCode());
			locMeshRenderer.material.mainTexture = ObjectDraggerInfo.markerTexture;
			marker = locMarker;
		} else {
			locMeshFilter = marker.GetComponent<MeshFilter>();
			locMeshRenderer = marker.GetComponent<MeshRenderer>();
			Object.Destroy(locMeshFilter.sharedMesh);
		}
		locMeshFilter.mesh = CreateMarkerMesh(locMarkerSize);
		if (OnMarkerCreationFinished != null) {
						OnMarkerCreationFinished (marker, locMarkerSize, locMarkerHeight);
				}
	}

	public void UpdateMarker(float markersize, GameObject marker){
		marker.active = true;
		// Sizes at or below 0 hide the marker; this cap is 50, while CreateMarker's is 100.
		if(markersize <= 0){
			marker.active = false; return;
		} else if (markersize>50f){
			markersize=50f;
		}
		MeshFilter locMeshFilter= marker.GetComponent<MeshFilter>();
		// The ring mesh of before is the marker's own; it is destroyed, not left behind.
		Object.Destroy(locMeshFilter.sharedMesh);
		locMeshFilter.mesh = CreateMarkerMesh(markersize);
	}

	Mesh CreateMarkerMesh(float markersize){
		//variables to modulate marker
		float lineThickness = 0.035f;
		float lineLength = 0.07f;
		
		// One dash per 3 * lineLength of circumference, with four vertices each: size 1 gives
		// ceil(2π / 0.21) = 30 dashes, 120 vertices and 180 indices.
		int vertexCount = 4 * Mathf.CeilToInt(markersize * 2 * Mathf.PI / (3 * lineLength));
		
		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] UVs = new Vector2[vertexCount];
		int[] tris = new int[vertexCount/4*6];
		
		Mesh mesh = new Mesh();
		
		for(int i = 0; i < vertexCount; i += 4){
			//Create Vertices
			Vector3 locPoint = new Vector3(Mathf.Cos(2F*Mathf.PI*i/vertexCount),0.002f,Mathf.Sin(2F*Mathf.PI*i/vertexCount));
			Vector3 locCross = Vector3.Cross(Vector3.up,locPoint);
			// Each dash is a quad on the ring, 2 * lineThickness wide across it and 2 * lineLength
			// long along it, raised 0.002 above y 0; every quad uses the same texture rectangle.
			vertices[i] = locPoint*markersize-locPoint*lineThickness-locCross*lineLength;
			vertices[i+1] = locPoint*markersize+locPoint*lineThickness-locCross*lineLength;
			vertices[i+2] = locPoint*markersize+locPoint*lineThickness+locCross*lineLength;
			vertices[i+3] = locPoint*markersize-locPoint*lineThickness+locCross*lineLength;
			
			//Create UV-Mapping
			UVs[i] = new Vector2(0f,0f);
			UVs[i+1] = new Vector2(0f,0.211f);
			UVs[i+2] = new Vector2(0.531f,0.211f);
			UVs[i+3] = new Vector2(0.531f,0f);
		}

		//Create MeshArray
		int k = 0;
		for( int j = 0; j < vertexCount; j += 4){
			// Two triangles per quad share the diagonal from j to j+2.
			tris[k] = j; tris[k+1] = j+1; tris[k+2] = j+2; tris[k+3] = j; tris[k+4] = j+2; tris[k+5] = j+3;
			k += 6;
		}
		
		//Create Mesh
		mesh.vertices = vertices;
		mesh.uv = UVs;
		mesh.triangles = tris;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// ShaderLab source for an unlit, alpha-blended texture in the transparent queue, without depth
	/// writes.
	/// </summary>
	string GetShaderCode(){
		string shader = "Shader \"Unlit/Transparent\" {"+
		"Properties {"+
		"	_MainTex (\"Base (RGB) Trans (A)\", 2D) = \"white\" {}"+
		"}"+
		"SubShader {"+
		"	Tags {\"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\"}"+
		"	LOD 100"+
		
		"	ZWrite Off"+
		"	Blend SrcAlpha OneMinusSrcAlpha "+
		
		"	Pass {"+
		"	Lighting Off SetTexture [_MainTex] { combine texture }"+
		"	}"+
		"}"+
		"}";
		return shader;
	}
}
