/*
 * Builds a ribbon mesh behind a moving object. While emitting, LateUpdate records a Point each
 * time the object moves farther than minPointDistance, drops points older than maxTime, and
 * rebuilds the mesh from the remaining points every frame. Each point becomes a ring of six
 * vertices forming a pointed cross-section, and neighbouring rings are joined by quads, with UVs
 * and colours fading along the list. StartTrail must run first because it adds the MeshFilter and
 * MeshRenderer that DrawTrail writes to. Once every point has expired after emitting, the game
 * object destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sampled trail position, stored in world space with its time and the object's right and up axes
/// at that moment.
/// </summary>
public class Point
{
	public Vector3 position;
	public float time;
	public Vector3 right;
	public Vector3 up;
	
	public Point( Vector3 p, float t, Vector3 r, Vector3 u )
	{
		position = p;
		time = t;
		right = r;
		up = u;
	}
}

public class WeaponTrail : MonoBehaviour {
	/// <summary>
	/// The distance in world units the object must move before another point is recorded.
	/// </summary>
	public float minPointDistance = 0.05f;
	public bool emit = false;
	
	/// <summary>
	/// The number of seconds a point lives before it is dropped from the tail.
	/// </summary>
	public float maxTime = 0.5f;
	public float width = 0.2f;
	public float height = 1f;
	/// <summary>
	/// The fraction of height given to the pointed tips; the flat sides span height*(1-pointiness).
	/// </summary>
	public float pointiness = 0.5f;
	
	public Material trailMaterial;
	public Color tintColor = Color.white;
	/// <summary>
	/// With fewer points than this, the whole trail's alpha is scaled down in proportion.
	/// </summary>
	public float pointsNeeded = 4f;
	
	/// <summary>
	/// Ordered oldest first; the last entry is the newest point, nearest the object.
	/// </summary>
	public List<Point> mainPoints;
	private float timePassed = 0f;
	
	Vector3[] vertices;
	private bool hasEmitted;

	public ParticleSystem particles;

	private void Start()
	{
		mainPoints = new List<Point>();
	}
	
	public void StartTrail()
	{
		emit = true;
		hasEmitted = true;
		// Starting discards any old points and seeds the list with the current pose.
		mainPoints = new List<Point>();
		mainPoints.Add(new Point(transform.position, timePassed, transform.right, transform.up ));
		gameObject.AddComponent(typeof(MeshFilter));
		gameObject.AddComponent(typeof(MeshRenderer));
		gameObject.GetComponent<Renderer>().material = trailMaterial;

	}

	void LateUpdate () {
		UpdateTrail();
	}
	
	protected void UpdateTrail()
	{
		// timePassed is the trail's own clock, compared against each point's stored time.
		timePassed += Time.deltaTime;

		if (emit==true)
		{
			// When emission is on but the particles have stopped, they restart and are cleared.
			if(particles != null && !particles.isPlaying){
				particles.Play();
				particles.Clear();
			}
			if( mainPoints.Count >= 1 )
			{
				// Get latest point in mainPoints
				Point latestPoint = mainPoints[mainPoints.Count - 1];
				// A point is added only after the object moves more than minPointDistance from the
				// newest point.
				if( ( transform.position - latestPoint.position ).magnitude > minPointDistance )
					mainPoints.Add(new Point(transform.position, timePassed, transform.right, transform.up ));
			}
			else
			{
				mainPoints.Add(new Point(transform.position, timePassed, transform.right, transform.up ));
			}
		}
		

		
		// Remove old points in mainPoints
		bool exitLoop = false;
		// Points are in time order, so removal stops at the first point younger than maxTime.
		while( exitLoop == false )
		{
			if(mainPoints.Count > 0)
			{
				Point oldestPoint = mainPoints[0];
				if( timePassed - oldestPoint.time > maxTime )
				{
					// Remove first item in the list
					
					exitLoop = false;
					mainPoints.RemoveAt(0);
				}
				else
				{
					exitLoop = true;
				}
			}
			else
			{
				exitLoop = true;
			}
		}
		
		// When the points run out after StartTrail, particle emission stops and the game object is
		// destroyed. Before any StartTrail, an empty list simply draws nothing.
		if (mainPoints.Count > 0) {
			DrawTrail ();
		} else if (hasEmitted) {
			if(particles != null){
				particles.enableEmission = false;
			}
			Destroy(gameObject);
		}
	}

	void DrawTrail()
	{
		// Each point gets six vertices around its ring: 0 is the top tip, then 1 upper right, 2
		// lower right, 3 bottom tip, 4 lower left and 5 upper left.
		vertices = new Vector3[mainPoints.Count * 6];
		
		Point lastPoint = mainPoints[mainPoints.Count-1];
		Vector3 forward = lastPoint.position;
		Vector3 up = lastPoint.up;
		
		
		if (lastPoint != null)
		{
			up = transform.InverseTransformDirection(lastPoint.up);
			forward = transform.InverseTransformPoint(forward);
		}

		// unit is the height of the flat sides: height 1 with pointiness 0.5 gives 0.5.
		var unit = height*(1-pointiness);

		// The newest point collapses to a segment of length unit along its up axis, with no width,
		// so the trail narrows to a line at the object.
		vertices[(mainPoints.Count-1)* 6] = forward + up * unit/2;
		vertices[(mainPoints.Count-1)* 6 + 1] = forward + up * unit/2;
		vertices[(mainPoints.Count-1)* 6 + 2] = forward - up * unit/2;
		vertices[(mainPoints.Count-1)* 6 + 3] = forward - up * unit/2;
		vertices[(mainPoints.Count-1)* 6 + 4] = forward - up * unit/2;
		vertices[(mainPoints.Count-1)* 6 + 5] = forward + up * unit/2;

		
		for (int i=0; i < mainPoints.Count-1; i++)
		{
			Point p = mainPoints[i];
			
			up = p.up;
			// Positions and axes are converted into this object's local space, because the mesh is
			// drawn relative to its transform.
			up = transform.InverseTransformDirection(p.up);
			
			forward = p.position;
			forward = transform.InverseTransformPoint(forward);

			
			vertices[i*6] = forward + up * height/2;
			vertices[i*6 + 1] = forward + up * unit/2 + transform.InverseTransformDirection(p.right)*width/2;
			vertices[i*6 + 2] = forward - up * unit/2 + transform.InverseTransformDirection(p.right)*width/2;
			vertices[i*6 + 3] = forward - up * height/2;
			vertices[i*6 + 4] = forward - up * unit/2 - transform.InverseTransformDirection(p.right)*width/2;
			vertices[i*6 + 5] = forward + up * unit/2 - transform.InverseTransformDirection(p.right)*width/2;
		}

		// 36 indices per point leaves room for 12 triangles. The loop fills 36 for each point
		// after the first, so the last 36 entries stay 0 and form zero-area triangles.
		int[] planeIndices = new int[mainPoints.Count * 36];
		
		int element = 0;
		for( int i = 1; i < mainPoints.Count; i++ )
		{
			// Each pair of triangles joins the edge from ring corner k to k+1 with the same edge
			// on the previous ring (offset -6). For i=1, the first pair uses vertices 6, 1, 0 and
			// 6, 7, 1.
			planeIndices[element++] = i*6 + 0;
			planeIndices[element++] = i*6 - 5;
			planeIndices[element++] = i*6 - 6;
			
			planeIndices[element++] = i*6 + 0;
			planeIndices[element++] = i*6 + 1;
			planeIndices[element++] = i*6 - 5;
			
			planeIndices[element++] = i*6 + 1;
			planeIndices[element++] = i*6 + 1 - 5;
			planeIndices[element++] = i*6 + 1 - 6;
			
			planeIndices[element++] = i*6 + 1;
			planeIndices[element++] = i*6 + 1 + 1;
			planeIndices[element++] = i*6 + 1 - 5;
			
			
			planeIndices[element++] = i*6 + 2;
			planeIndices[element++] = i*6 + 2 - 5;
			planeIndices[element++] = i*6 + 2 - 6;
			
			planeIndices[element++] = i*6 + 2;
			planeIndices[element++] = i*6 + 2 + 1;
			planeIndices[element++] = i*6 + 2 - 5;
			
			
			planeIndices[element++] = i*6 + 3;
			planeIndices[element++] = i*6 + 3 - 5;
			planeIndices[element++] = i*6 + 3 - 6;
			
			planeIndices[element++] = i*6 + 3;
			planeIndices[element++] = i*6 + 3 + 1;
			planeIndices[element++] = i*6 + 3 - 5;
			
			
			planeIndices[element++] = i*6 + 4;
			planeIndices[element++] = i*6 + 4 - 5;
			planeIndices[element++] = i*6 + 4 - 6;
			
			planeIndices[element++] = i*6 + 4;
			planeIndices[element++] = i*6 + 4 + 1;
			planeIndices[element++] = i*6 + 4 - 5;
			
			
			// The sixth side wraps around, joining vertex 5 back to vertex 0 on both rings.
			planeIndices[element++] = i*6 + 5;
			planeIndices[element++] = i*6 + 0 - 6;
			planeIndices[element++] = i*6 - 1;
			
			planeIndices[element++] = i*6 + 5;
			planeIndices[element++] = i*6 + 0;
			planeIndices[element++] = i*6 + 0 - 6;
		}
		
		Vector2[] uvs = new Vector2[vertices.Length];
		
		for( int i = 0; i < mainPoints.Count; i++ )
		{
			// U runs from 1 at the oldest point down toward 0: with 4 points it is 1, 0.75, 0.5
			// and 0.25. V is 1 and 0 at the tips and pointiness/2 from the edges at the side
			// corners.
			float amount = i*1f / (mainPoints.Count*1f);
			
			uvs[i*6] = new Vector2( 1-amount, 1 );
			uvs[i*6 + 1] = new Vector2( 1-amount, 1 - pointiness/2f );
			uvs[i*6 + 2] = new Vector2( 1-amount, pointiness/2f );

			uvs[i*6 + 3] = new Vector2( 1-amount, 0 );
			uvs[i*6 + 4] = new Vector2( 1-amount, pointiness/2f );
			uvs[i*6 + 5] = new Vector2( 1-amount, 1 - pointiness/2f );


		}
		
		Color[] colors = new Color[vertices.Length];
		float colorsCount = mainPoints.Count*1f;
		for( int i=0; i<mainPoints.Count;i++)
		{
			// Colour goes from clear at the oldest point toward full tint: with 4 points, i=0 is
			// clear and i=3 is 75% of the way to tintColor.
			Color c = Color.Lerp(tintColor, Color.clear,1-(i*1f/colorsCount));
			
			// A short trail fades overall: 2 points with pointsNeeded 4 halve every alpha, while 4
			// or more points leave it unchanged.
			float amount = colorsCount/pointsNeeded;
			if(amount>1)amount=1;
			
			c.a = c.a*amount;
			
			colors[i*6] = c;
			colors[i*6 + 1] = c;
			colors[i*6 + 2] = c;
			colors[i*6 + 3] = c;
			colors[i*6 + 4] = c;
			colors[i*6 + 5] = c;
			
			
		}
		
		
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// Clearing first lets the vertex count change without old triangles referencing vertices
		// that no longer exist.
		mesh.Clear();
		
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		// Triangles are set last so that every index refers to the vertices just assigned.
		mesh.triangles = planeIndices;
	}
}
