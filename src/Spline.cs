/*
 * Samples a cubic Hermite curve through a list of child point objects, each carrying a SplinePoint
 * with position, tangent, twist, width, bumpyness, meshLength, cross section and checkpoint flag.
 * calculateInterpolation fills parallel per-sample lists (interpolation, twist, width, Bumpyness,
 * CrossSections, isPoint, isMesh, allPathLength) and the line renderer. createMesh sweeps the
 * blended cross sections along those samples into one mesh used by both the filter and the
 * collider, and it fills Forw and Up, which createCheckpoints and createStartpositions read.
 * OnDrawGizmos runs those four steps in that order outside play mode. FitTerrain and createMiniMap
 * cast rays straight down onto colliders to reshape the terrain heightmap or paint a 1024x1024
 * texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spline : MonoBehaviour {
	public LineRenderer lr;
	public MeshFilter mf;
	public MeshRenderer mr;
	public MeshCollider mc;
	public bool closed = false;
	public List<GameObject> points = new List<GameObject>();
	public Material checkMat;
	public Material fontMat;
	public bool showNumbers = false;
	public bool showChecks = false;
	public Font font;
	/// <summary>
	/// Index used by InsertPoint for renaming and placement; it is clamped to the last index when
	/// out of range.
	/// </summary>
	public int InsertPos = 0;

	public int StartCheckpoint = 0;
	/// <summary>
	/// Percentage of the sample list at which createStartpositions begins walking.
	/// </summary>
	public float StartPositions = 0;
	public float StartWidth = 0;
	public float StartLength= 0;
	public float StartHeight = 0;
	public float PathLength;

	public List<Vector3> interpolation = new List<Vector3>();
	/// <summary>
	/// posOnDist, forwOnDist and upOnDist are filled by createMesh with one entry per whole unit of
	/// arc length, so they are indexed by distance along the path.
	/// </summary>
	public List<Vector3> posOnDist = new List<Vector3>();
	public List<Vector3> forwOnDist = new List<Vector3>();
	public List<Vector3> upOnDist = new List<Vector3>();
	public List<float> allPathLength = new List<float>();
	public List<Vector3> Forw = new List<Vector3>();
	public List<Vector3> Up = new List<Vector3>();
	public List<bool> isPoint = new List<bool>();
	/// <summary>
	/// Samples per span; createCheckpoints indexes Forw, Up and twist by pointIndex*samples, so
	/// this must match the count last passed to calculateInterpolation.
	/// </summary>
	public int samples = 50;
	public List<float> twist = new List<float>();
	public List<float> width = new List<float>();
	public List<bool> isMesh = new List<bool>();
	public List<Vector2[]> CrossSections = new List<Vector2[]>();
	public List<Vector2> Bumpyness = new List<Vector2>();
	public Texture2D miniMap;
	public GameObject go;
	public Terrain Terra;
	/// <summary>
	/// Cross section of the current sample; createMesh sizes its arrays from this array's length as
	/// calculateInterpolation left it.
	/// </summary>
	Vector2[] CS = new Vector2[4];
	/// <summary>
	/// Heightmap snapshot from StoreTerrain or the first FitTerrain; later fits restore it first,
	/// so repeated fits do not stack.
	/// </summary>
	float[,] OriginalTerrainHeights;
	public float TerrainOffset;
	public int TerrainSmoothing = 10;
	/// <summary>
	/// Pixel buffer kept between createMiniMap calls and reallocated only when it is smaller than
	/// 1024*1024.
	/// </summary>
	Color[] col;

	/// <summary>
	/// Builds an object with a line renderer, mesh filter, renderer, collider and this component,
	/// then adds two points 50 units apart along x before sampling.
	/// </summary>
	public static Spline Create()
	{
			GameObject splineObject = new GameObject();
			LineRenderer lr = splineObject.AddComponent<LineRenderer>();
			MeshFilter mf = splineObject.AddComponent<MeshFilter>();
			MeshRenderer mr = splineObject.AddComponent<MeshRenderer>();
			lr.SetWidth(0.1f, 0.1f);
			Spline spline = splineObject.AddComponent<Spline>();
			spline.lr = lr;
			spline.mf = mf;
			spline.mr = mr;
			spline.mc = splineObject.AddComponent<MeshCollider>();

			spline.AddPoint();
			spline.AddPoint();

			spline.calculateInterpolation(spline.samples);
			spline.go = splineObject;
			return spline;
	}

	/// <summary>
	/// Adds a point 50 units along x from the last one (the first stays at the origin), with a
	/// child tangent object whose name swaps 'p' for 't', e.g. p3 and t3; the matching suffix is
	/// how tangents are found by name later.
	/// </summary>
	public void AddPoint()
	{
		GameObject point = new GameObject();
		GameObject tangent = new GameObject();

		if(points.Count > 0)
			point.transform.position = points[points.Count-1].transform.position + new Vector3(50,0,0);

		tangent.transform.parent = point.transform;
		tangent.AddComponent<TangentPoint>();
		SplinePoint sp = point.AddComponent<SplinePoint>();
		sp.position = point.transform.position;
		sp.tangent = new Vector3(50,0,0);
		point.name = "p"+points.Count;
		tangent.name = point.name.Replace("p","t");

		point.transform.parent = transform;

		tangent.transform.position = point.transform.position + sp.tangent;

		TextMesh tm = point.AddComponent<TextMesh>();
		tm.text = points.Count.ToString();
		MeshRenderer mr = point.AddComponent<MeshRenderer>();
		mr.material = fontMat;
		points.Add(point);
	}

	/// <summary>
	/// Moves names from InsertPos onward up by one, then creates a point 50 units along x from
	/// points[InsertPos], named after InsertPos but inserted at list slot atPos; names and slots
	/// agree only when the two are equal.
	/// </summary>
	public void InsertPoint(int atPos)
	{
		List<GameObject> tangents = new List<GameObject>();
		tangents.Clear();
		// Tangents are gathered under the old point names before any point is renamed, e.g. with
		// four points and InsertPos 2, p2 and p3 become p3 and p4.
		for(int i=InsertPos;i<points.Count;i++)
		{
			GameObject tan = GameObject.Find(points[i].name.Replace("p","t"));
			tangents.Add(tan);
			points[i].name= "p" +(i+1);
		}

		// Tangents are renamed in a separate pass so a renamed tangent cannot be matched by a
		// later lookup, e.g. t2 already renamed to t3 before t3 is looked up.
		for(int i=0;i<tangents.Count;i++)
		{
			tangents[i].name = "t"+(InsertPos+1+i);
		}

		GameObject point = new GameObject();
		GameObject tangent = new GameObject();

		if(points.Count > 0 && InsertPos >= 0 && InsertPos < points.Count)
			point.transform.position = points[InsertPos].transform.position + new Vector3(50,0,0);
		else
		{
			// With an out-of-range InsertPos the two new empty objects are removed again and
			// InsertPos is clamped to the last index.
			DestroyImmediate(point);
			DestroyImmediate(tangent);
			InsertPos = points.Count-1;
			return;
		}

		tangent.transform.parent = point.transform;
		tangent.AddComponent<TangentPoint>();
		SplinePoint sp = point.AddComponent<SplinePoint>();
		sp.position = point.transform.position;
		sp.tangent = new Vector3(50,0,0);
		point.name = "p"+InsertPos;
		tangent.name = point.name.Replace("p","t");

		point.transform.parent = transform;

		tangent.transform.position = point.transform.position + sp.tangent;

		TextMesh tm = point.AddComponent<TextMesh>();
		// This label is overwritten with the point's index on the next calculateInterpolation.
		tm.text = points.Count.ToString();
		MeshRenderer mr = point.AddComponent<MeshRenderer>();
		mr.material = fontMat;
		points.Insert(atPos,point);
	}

	/// <summary>
	/// Each span between consecutive points is sampled at t = v/samples for v from 0 to samples-1,
	/// so a point's first sample sits at index pointIndex*samples. Open splines then append the
	/// last point itself, giving (points-1)*samples+1 samples; closed splines add a span from the
	/// last point back to point 0, giving points*samples. Any exception ends the method silently
	/// through the catch, leaving the lists partly rebuilt.
	/// </summary>
	public void calculateInterpolation(int samples)
	{
		try
		{
			// recalc automatic numbering
			if(points.Count < 2)
			{
				AddPoint();
				return;
			}

			// Each tangent is looked up under the point's old name before the point takes its list
			// index as its name, so the pair keeps matching suffixes.
			for(int i=0;i<points.Count;i++)
			{
				if(points[i]!=null)
				{
					GameObject tan = GameObject.Find(points[i].name.Replace("p","t"));
					points[i].name= "p" +i;
					tan.name = points[i].name.Replace("p","t");
				}
			}

			interpolation.Clear();
			twist.Clear();
			width.Clear();
			Bumpyness.Clear();
			isPoint.Clear();
			isMesh.Clear();
			CrossSections.Clear();

			Vector3 vec0 = new Vector3();
			Vector3 vec1 = new Vector3();
			Vector3 vel0 = new Vector3();
			Vector3 vel1 = new Vector3();

			// Point 0's cross section sizes CS; sp0 and sp1 both start at point 0 and are
			// reassigned for each span below.
			SplinePoint sp0 = points[0].GetComponent<SplinePoint>();
			SplinePoint sp1 = points[0].GetComponent<SplinePoint>();
			GameObject cs0 = sp0.CrossSection;
			CrossSection crs0 = cs0.GetComponent<CrossSection>();
			if(crs0==null)
			{
			}

			GameObject cs1 = sp1.CrossSection;
			CrossSection crs1 =cs1.GetComponent<CrossSection>();
			if(crs1==null)
			{
			}

			// Every cross section is read with crs0's length, so all CrossSection components on a
			// spline need the same number of points; createMesh sizes its arrays from CS.
			CS = new Vector2[crs0.Length];

			Vector3 pointPoint = new Vector3();
			float tt = 0;
			float dd = 0;

			// Each label shows its point's index; label renderers are enabled only when
			// showNumbers is set.
			TextMesh tm = points[0].GetComponent<TextMesh>();
			MeshRenderer renderer = points[0].GetComponent<MeshRenderer>();
			if(tm==null)
			{
				tm = points[0].AddComponent<TextMesh>();
			}
			tm.text = 0.ToString();
			tm.font = font;
			tm.characterSize = 30;
			if(showNumbers)
				tm.renderer.enabled = true;
			else
				tm.renderer.enabled = false;

			if(renderer==null)
			{
				renderer = points[0].AddComponent<MeshRenderer>();
			}
			renderer.material = fontMat;

			if(points[0]!=null && points[1]!=null)
				points[0].transform.rotation.SetLookRotation(points[0].transform.position - points[1].transform.position , Vector3.up);

			// If a null point is found, it is removed and the loop stops, so the curve ends early
			// until the next call.
			for(int j=1;j<points.Count;j++)
			{
				if(points[j-1]!=null)
					sp0 = points[j-1].GetComponent<SplinePoint>();
				else
				{
					points.RemoveAt(j-1);
					break;
				}
				if(points[j]!=null)
					sp1 = points[j].GetComponent<SplinePoint>();
				else
				{
					points.RemoveAt(j);
					break;
				}

				tm = points[j].GetComponent<TextMesh>();
				renderer = points[j].GetComponent<MeshRenderer>();
				if(tm==null)
				{
					tm = points[j].AddComponent<TextMesh>();
				}
				tm.text = j.ToString();
				tm.font = font;
				tm.characterSize = 30;
				if(showNumbers)
					tm.renderer.enabled = true;
				else
					tm.renderer.enabled = false;

				if(renderer==null)
				{
					renderer = points[j].AddComponent<MeshRenderer>();
				}
				renderer.material = fontMat;

				vec0 = sp0.position;
				vec1 = sp1.position;
				vel0 = sp0.tangent;
				vel1 = sp1.tangent;
				cs0 = sp0.CrossSection;
				crs0 = cs0.GetComponent<CrossSection>();
				if(crs0==null)
				{
				}
				
				cs1 = sp1.CrossSection;
				crs1 =cs1.GetComponent<CrossSection>();
				if(crs1==null)
				{
				}
				// dd sums span lengths divided by 10 and later sets the line width, e.g. two spans
				// of 50 give dd 10 and width 1.
				dd +=  Vector3.Distance(vec0,vec1)/10;
				Debug.DrawLine(vec0,vec0+vel0,Color.red);
				float v = 0;
				tt = 0;
				for(v=0;v<samples;v++)
				{
					// v is a float, so this is real division; with 50 samples tt runs 0, 0.02 to
					// 0.98, and t = 1 is left to the next span.
					tt = v / ( samples );

					// Hermite form: it gives vec0 at t=0 and vec1 at t=1 with tangents vel0 and
					// vel1; e.g. vec0 (0,0,0), vec1 (50,0,0) and both tangents (50,0,0) give
					// (25,0,0) at t=0.5.
					pointPoint = (2*vec0 - 2*vec1 + vel0    +    vel1 )* tt * tt * tt 
									+( -3*vec0 + 3*vec1 - 2*vel0 -   vel1)* tt * tt 
									+  vel0 * tt  + vec0
									;


					interpolation.Add(pointPoint);
					// Cosine blend: sp0's weight (1+cos(pi*t))/2 falls from 1 to 0 and sp1 takes
					// the rest, so twists 0 and 90 give 45 at t=0.5.
					twist.Add(sp0.twist*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.twist*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					width.Add(sp0.width*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.width*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					Bumpyness.Add(sp0.bumpyness*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.bumpyness*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					// A new array is needed for each sample because CrossSections stores
					// references; a reused array would make every entry show the last sample.
					CS = new Vector2[crs0.Length];

					for(int i=0;i<CS.Length;i++)
					{
						float x = crs0.Points[i].x*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+crs1.Points[i].x*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f);
						float y = crs0.Points[i].y*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+crs1.Points[i].y*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f);
						CS[i] = new Vector2(x,y);
					}

					CrossSections.Add(CS);

					// isPoint is true only at a span's first sample; createCheckpoints counts
					// these flags to map point indices to sample indices.
					if(v==0)
					{
						isPoint.Add(true);
					}
					else
					{
						isPoint.Add(false);
					}

					// v/samples*100 is the sample's percent along the span, so meshLength 50 with
					// 50 samples marks v 0 to 24 as meshed.
					if(v/samples*100 < sp0.meshLength)
					{
						isMesh.Add(true);
					}
					else
					{
						isMesh.Add(false);
					}
				}
			}
			if(lr==null)
			{
				lr = go.GetComponent<LineRenderer>();
			}
			lr.SetWidth(0.1f*dd,0.1f*dd);

			if(!closed)
			{
				// Hermite at t=1 reduces to vec1, the last point. This end sample gets no isMesh
				// entry, so isMesh is one shorter than interpolation; createMesh reads it only up
				// to the second-to-last sample.
				pointPoint = (2*vec0 - 2*vec1 + vel0    +    vel1 )+ (-3*vec0 + 3*vec1 - 2*vel0 -   vel1 )
						+ vel0     + vec0;
				interpolation.Add(pointPoint);
				twist.Add(sp1.twist);
				width.Add(sp1.width);
				Bumpyness.Add(sp1.bumpyness);
				CS = new Vector2[crs1.Length];
				for(int i=0;i<CS.Length;i++)
				{
					float x = crs1.Points[i].x;
					float y = crs1.Points[i].y;
					CS[i] = new Vector2(x,y);
				}
				CrossSections.Add(CS);
				isPoint.Add(true);
			}
			lr.SetVertexCount(interpolation.Count);
			for(int i=0;i<interpolation.Count;i++)
			{
				lr.SetPosition(i,interpolation[i]);
			}

					Debug.DrawLine(vec1,vec1+vel1,Color.red);
			// The closing span from the last point to point 0 is sampled like the others. It has
			// no end sample, so the curve ends just before point 0 and the line renderer is
			// refilled below.
			if(closed)
			{
				sp0 = points[points.Count-1].GetComponent<SplinePoint>();
				sp1 = points[0].GetComponent<SplinePoint>();
				cs0 = sp0.CrossSection;
				crs0 = cs0.GetComponent<CrossSection>();
				if(crs0==null)
				{
				}
				
				cs1 = sp1.CrossSection;
				crs1 =cs1.GetComponent<CrossSection>();
				if(crs1==null)
				{
				}

				vec0 = sp0.position;
				vec1 = sp1.position;
				vel0 = sp0.tangent;
				vel1 = sp1.tangent;
				tt = 0;
				float t = 0;
				for(t=0;t<samples;t++)
				{
					tt = t / ( samples );
					pointPoint = (2*vec0 - 2*vec1 + vel0    +    vel1 )* tt * tt * tt 
									+( -3*vec0 + 3*vec1 - 2*vel0 -   vel1)* tt * tt 
									+  vel0 * tt  + vec0
									;
					interpolation.Add(pointPoint);
					twist.Add(sp0.twist*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.twist*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					width.Add(sp0.width*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.width*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					Bumpyness.Add(sp0.bumpyness*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+sp1.bumpyness*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f));
					CS = new Vector2[crs0.Length];
					for(int i=0;i<CS.Length;i++)
					{
						float x = crs0.Points[i].x*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+crs1.Points[i].x*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f);
						float y = crs0.Points[i].y*(1+Mathf.Cos(Mathf.PI*tt))*0.5f+crs1.Points[i].y*(1-(1+Mathf.Cos(Mathf.PI*tt))*0.5f);
						CS[i] = new Vector2(x,y);

					}
					CrossSections.Add(CS);
					if(t==0)
					{
						isPoint.Add(true);
					}
					else
					{
						isPoint.Add(false);
					}

					if(t/samples*100 < sp0.meshLength)
					{
						isMesh.Add(true);
					}
					else
					{
						isMesh.Add(false);
					}

				}
				lr.SetVertexCount(interpolation.Count);
				for(int i=0;i<interpolation.Count;i++)
				{
					lr.SetPosition(i,interpolation[i]);
				}
			}

			// allPathLength is rebuilt on open and closed splines; entry k is the arc length up to
			// interpolation[k], and createMesh reads its last entry as the full length.
			allPathLength.Clear();
			allPathLength.Add(0);
			for(int i=0;i<interpolation.Count-1;i++)
			{
				allPathLength.Add(allPathLength[allPathLength.Count-1]+(interpolation[i] - interpolation[i+1]).magnitude);

			}
		}
		catch{}
	}

	void OnDrawGizmos()
	{
		if(!Application.isPlaying)
		{
			calculateInterpolation(samples);
			createMesh();
			createCheckpoints();

			createStartpositions();
		}
	}	

	/// <summary>
	/// Each sample's cross section becomes a ring of CS.Length vertices at index
	/// sample*CS.Length+j. The ring's frame comes from the direction to the next sample and world
	/// up; the section is scaled by width in x, rotated by twist and jittered by Bumpyness.
	/// Triangles join ring i to ring i+1 where isMesh[i] is set. A closed spline whose last point
	/// has meshLength exactly 100 also joins its last ring to ring 0.
	/// </summary>
	public void createMesh() 
	{
		go = gameObject;

		float width = 1f;
		Vector2 bumpyness = new Vector2(0,0);
		int i = 0;
		Vector3 pos;
		float ang = 0;

		Forw.Clear();
		Up.Clear();

		// Ensure deterministic reproducable behaviour
		Random.seed = 0;

		// find/generate our filter and renderer, with meshes etc if needed
		if(mf == null)
		{
			mf = go.GetComponent<MeshFilter>();
			if(mf == null)
			{
			mf = go.AddComponent<MeshFilter>();
			}
			if(mf.sharedMesh == null)
			{
				mf.sharedMesh = new Mesh();
			}
		}
		Vector3 up = new Vector3();
		// generate the mesh
		Mesh mesh = mf.sharedMesh;
		// tris holds six indices per vertex, one quad from every ring vertex to the next ring.
		Vector3[] verts = new Vector3[interpolation.Count * CS.Length];
		Vector4[] tang = new Vector4[interpolation.Count*  CS.Length];
		Vector2[] uvs   = new Vector2[verts.Length];
		int[  ] tris  = new int[  6 * CS.Length * interpolation.Count];
		float y = 0;
		float max = 0;
		float yl = 0;
		float arcLength = 0;
		int minc=0;


		posOnDist.Clear();
		forwOnDist.Clear();
		upOnDist.Clear();
		for (i = 0; i < interpolation.Count-1; i++)
		{

			y += (interpolation[i + 1] - interpolation[i]).magnitude;
			// y and arcLength both hold the running arc length; y is also used for the end sample
			// after the loop.
			arcLength += (interpolation[i + 1] - interpolation[i]).magnitude;
			CS = CrossSections[i];
			pos = interpolation[i];
			// Frame: right is forw x up and up is recomputed as right x forw, so the three are
			// orthonormal; a vertical forw leaves right at zero.
			Vector3 forw = (interpolation[i+1] - interpolation[i]);
			forw.Normalize();
			up = Vector3.up;
			Vector3 right = Vector3.Cross(forw, up);
			right.Normalize();
			up = Vector3.Cross(right, forw);
			up.Normalize();
			Forw.Add(forw);
			Up.Add (up);

			ang = twist[i]*Mathf.PI/180;
			width = this.width[i];
			bumpyness = this.Bumpyness[i];

			// One entry is added for each whole unit of arc length crossed in this step, each
			// using the step's start sample; e.g. y going from 2.7 to 5.1 adds entries for 5, 4
			// and 3.
			int minx = (int)y;
			for(;minx> minc;minx--)
			{
				posOnDist.Add(interpolation[i]);
				forwOnDist.Add(forw);
				upOnDist.Add ((right*Mathf.Sin(ang) +up * Mathf.Cos(ang)).normalized);
			}
			minc  = (int)y;

			// distance
			float along = 0;
			float lastd = 0;
			float d = 0;
			max = 0;
			// yl is the V coordinate: it rises from 0 at the start to 0.5 at mid-length and falls
			// back to 0, e.g. max 200 and arcLength 150 give 0.25.
			max = allPathLength[allPathLength.Count-1];
			if(arcLength < max*0.5f)
			{
				yl = arcLength/max;
			}
			else
			{
				yl = (max-arcLength)/(max);
			}


			// lastd is the section's perimeter, including the edge from the last point back to the
			// first; a unit square gives 4.
			for(int j=0;j<CS.Length;j++)
			{
				if(j<CS.Length-1)
					lastd += (CS[j] - CS[j+1]).magnitude;
				else
					lastd +=	(CS[0] - CS[CS.Length-1]).magnitude;
			}
			for (int j = 0; j < CS.Length; j++)
			{
				//i*CSn + j
				Vector3 shift = right*(-CS[j].x*width * Mathf.Cos(ang) + CS[j].y * Mathf.Sin(ang)) + up * (CS[j].x*width * Mathf.Sin(ang) + CS[j].y * Mathf.Cos(ang));
				Vector3 jit = (bumpyness.x*Random.Range(-1f,1f)*right + bumpyness.y*Random.Range(-1f,1f)*up);
				verts[i*CS.Length + j] = pos +shift+jit;

				// Each tangent points from the previous ring vertex; vertex 0 gets the edge from
				// itself to the ring's last vertex, which is set when j reaches the end.
				if(j > 0 )
				{
					Vector3 edge = verts[i*CS.Length + j] - verts[i*CS.Length + j-1];
					edge.Normalize();
					tang[i*CS.Length + j-1] = new Vector4(edge.x,edge.y,edge.z,1);
				}
				if(j == CS.Length - 1)
				{
					Vector3 edge = verts[i*CS.Length + j] - verts[i*CS.Length ] ;
					edge.Normalize();
					tang[i*CS.Length] = new Vector4(edge.x,edge.y,edge.z,1);
				}
				// This reduces to d/max, where d is the distance around the section so far, folded
				// at half the perimeter. It lags by one edge: for a unit square with max 200, U is
				// 0, 1/200, 2/200 and 1/200.
				uvs[i*CS.Length + j] = new Vector2(d/lastd/(max/lastd), yl);

				float seg = 0;
				if(j<CS.Length-1)
				{
					Vector2 dif = CS[j] - CS[j+1];
					seg = dif.magnitude;	
				}
				else
				{
					Vector2 dif =	CS[0] - CS[CS.Length-1];
					seg = dif.magnitude;
				}
				along += seg;
				if(along < (lastd*0.5f))
					d =  along;
				else
					d = lastd - along;
			}
		}
		// The last sample has no next sample, so its frame reuses the previous direction. With
		// fewer than two samples the method returns and leaves the mesh as it was.
		i = interpolation.Count - 1;

		if(i<interpolation.Count && i>0)
			pos = interpolation[i];
		else
			return;


		Vector3 forw2 = (interpolation[i] - interpolation[i-1]);
		forw2.Normalize();
		Vector3 up2 = Vector3.up;
		Vector3 right2 = Vector3.Cross(forw2, up2);
		right2.Normalize();
		up2 = Vector3.Cross(right2, forw2);
		up2.Normalize();

		Forw.Add(forw2);
		Up.Add(up2);
		
		ang = twist[i]*Mathf.PI/180;
		width = this.width[i];
		bumpyness = this.Bumpyness[i];
		CS = CrossSections[i];
		float along2 = 0;
		float lastd2 = 0;
		float d2 = 0;
		max = 0;

		max = allPathLength[allPathLength.Count-1];
		y += (interpolation[interpolation.Count-2] - interpolation[interpolation.Count-1]).magnitude;
		if(y < max*0.5f)
		{
			yl = y/max;
		}
		else
		{
			yl = (max-y)/(max);
		}
		for(int j=0;j<CS.Length;j++)
		{
			if(j<CS.Length-1)
				lastd2 += (CS[j] - CS[j+1]).magnitude;
			else
			lastd2 +=	(CS[0] - CS[CS.Length-1]).magnitude;
		}
		for (int j = 0; j < CS.Length; j++)
		{
			//i*CSn + j
			Vector3 shift = right2*(-CS[j].x*width * Mathf.Cos(ang) + CS[j].y * Mathf.Sin(ang)) + up2 * (CS[j].x*width * Mathf.Sin(ang) + CS[j].y * Mathf.Cos(ang));
			Vector3 jit = (bumpyness.x*Random.Range(-1f,1f)*right2 + bumpyness.y*Random.Range(-1f,1f)*up2)  ;
			verts[i*CS.Length + j] = pos +shift+jit;
			
			if(j > 0 )
			{
				Vector3 edge = verts[i*CS.Length + j] - verts[i*CS.Length + j-1];
				edge.Normalize();
				tang[i*CS.Length + j-1] = new Vector4(edge.x,edge.y,edge.z,1);
			}
			if(j == CS.Length - 1)
			{
				Vector3 edge = verts[i*CS.Length + j] - verts[i*CS.Length ] ;
				edge.Normalize();
				tang[i*CS.Length] = new Vector4(edge.x,edge.y,edge.z,1);
			}
			uvs[i*CS.Length + j] = new Vector2(d2/lastd2/(max/lastd2), yl);

			float seg2 = 0;
			if(j<CS.Length-1)
			{
				Vector2 dif = CS[j] - CS[j+1];
				seg2 = dif.magnitude;	
			}
			else
				seg2 =	(CS[0] - CS[CS.Length-1]).magnitude;
			along2 += seg2;
			if(along2 < (lastd2*0.5f))
				d2 =  along2;
			else
				d2 = lastd2 - along2;
		}
		int n = 0;
		int t = 0;
		int lastPoint = 0;
		// The quads of ring i form triangles (n, n+CS+1, n+CS) and (n, n+1, n+CS+1). After the
		// loop, n is the ring's last vertex, and its quad wraps back to the ring's first vertex
		// n-CS+1. Rings that are not meshed keep zeros in tris, which make zero-area triangles on
		// vertex 0.
		for(i=0;i<interpolation.Count-1;i++)
		{
			if(isMesh[i])
			{
				for(int j=0;j<CS.Length-1;j++)
				{
					n = i * CS.Length + j;
					t = n * 6;
					tris[t] = n;
					tris[t+1] =  n + CS.Length+1;
					tris[t+2] =  n + CS.Length;
					
					tris[t+3] = n;
					tris[t+4] = n+1;
					tris[t+5] = n + CS.Length+1;
				}
				n++;
				t = n * 6;
				tris[t] = n;
				tris[t+1] =  n-CS.Length+1;
				tris[t+2] = n+1;
				
				tris[t+3] = n;
				tris[t+4] = n+1;
				tris[t+5] = n + CS.Length;

				lastPoint = i;
			}


		}
		// Indices past the last ring are reduced by verts.Length to wrap to ring 0; e.g. with 800
		// vertices and 4 per ring, n=796 gives 796+4-800 = 0.
		SplinePoint sp0 = points[points.Count-1].GetComponent<SplinePoint>();
		if(closed && sp0.meshLength==100)
		{
			lastPoint ++;
			for(int j=0;j<CS.Length-1;j++)
			{
				n = lastPoint * CS.Length + j;
				t = n * 6;
				tris[t] = n;
				tris[t+1] =  n + CS.Length+1- verts.Length;
				tris[t+2] =  n + CS.Length- verts.Length;
				
				tris[t+3] = n;
				tris[t+4] = n+1;
				tris[t+5] = n + CS.Length+1 - verts.Length;
				
			}
			n++;
			t = n * 6;
			tris[t] = n;
			tris[t+1] =  n-CS.Length+1;
			tris[t+2] = n+1- verts.Length;
			
			tris[t+3] = n;
			tris[t+4] = n+1- verts.Length;
			tris[t+5] = n + CS.Length- verts.Length;
		}
		if(mesh == null)
		{
			mesh = new Mesh();
		}
		// Clearing first lets a smaller vertex array be assigned without the old triangles
		// indexing past it.
		mesh.Clear();
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.uv1 = uvs;
		mesh.uv2 = uvs;
		mesh.triangles = tris;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		// Tangents are assigned after the normals are recomputed and before Optimize, which may
		// reorder the vertices.
		mesh.tangents = tang;
		mesh.Optimize();


		mf.sharedMesh = mesh;


		// update the mesh collider - if we have one
		if(mc == null)
		{
			mc = go.GetComponent<MeshCollider>();
			if(mc == null)
			{
				mc = go.AddComponent<MeshCollider>();
			}
		}
		mc.sharedMesh = mesh;
	}

	/// <summary>
	/// Pairs each point index with its first sample index by counting isPoint flags, and keeps the
	/// pairs whose point has isCheck set. For each pair, a trigger cube named CheckpointN is placed
	/// and reused by name: at the point's position, facing Forw and Up at point*samples, scaled by
	/// CheckSize, then twisted. Leftover CheckpointN objects are destroyed, and every remaining
	/// cube gets the total count.
	/// </summary>
	public void createCheckpoints()
	{
		int count = 0;
		int numberOfCheckpoints = 0;
		List<int[]> checkpoints = new List<int[]>();
		checkpoints.Clear();
		for(int i=0;i<isPoint.Count;i++)
		{
			if(isPoint[i])
			{
				// A null point stops the method before any cube is placed or updated.
				if(points[count]!=null)
				{
					SplinePoint sp = points[count].GetComponent<SplinePoint>();
					if(sp.isCheck)
					{
						checkpoints.Add(new int[2]{count,i});
					}
					count ++;
				}
				else
				{
					return;
				}
			}


		}
		foreach(var check in checkpoints)
		{
			SplinePoint cp = points[check[0]].GetComponent<SplinePoint>();
			GameObject check0; 
			check0 = GameObject.Find("Checkpoint"+numberOfCheckpoints);
			if(check0==null)
			{
				check0= GameObject.CreatePrimitive(PrimitiveType.Cube);
			}
			Checkpoint cpp = check0.GetComponent<Checkpoint>();
			if(cpp == null)
			{
				cpp = check0.AddComponent<Checkpoint>();
			}
			// distOnTrack is the arc length from the path start to the point's first sample.
			cpp.distOnTrack = allPathLength[check[1]];
			check0.name =("Checkpoint"+numberOfCheckpoints);
			check0.renderer.material = checkMat;
			if(showChecks)
			{
				check0.renderer.enabled = true;
			}
			else
			{
				check0.renderer.enabled = false;
			}
			// Layer 2 is Unity's Ignore Raycast layer, so raycasts using the default layer mask
			// pass through checkpoints.
			check0.layer = 2;
			BoxCollider colCube =( BoxCollider)check0.GetComponent("BoxCollider");
			colCube.isTrigger = true;
			check0.transform.position = cp.position;
			check0.transform.rotation = Quaternion.LookRotation(Forw[check[0]*samples],Up[check[0]*samples]);
			check0.transform.localScale = cp.CheckSize;
			// Twist is converted from degrees to radians for this call.
			check0.transform.RotateAround(check0.transform.forward, twist[check[0]*samples]/180*Mathf.PI);
			numberOfCheckpoints++;

		}

		// E.g. with five points and two checkpoints, Checkpoint2 to Checkpoint4 are destroyed.
		for(int i=numberOfCheckpoints;i<points.Count;i++)
		{
			GameObject check0 = GameObject.Find("Checkpoint"+i);
			DestroyImmediate(check0);
		}
		for(int i=numberOfCheckpoints-1;i>=0;i--)
		{
			GameObject check0 = GameObject.Find("Checkpoint"+i);
			Checkpoint cp = check0.GetComponent<Checkpoint>();
			cp.numberOfCheckpoints = numberOfCheckpoints;
		}

	}

	/// <summary>
	/// Makes sure StartPosition1 to StartPosition8 exist. It then walks from StartPositions percent
	/// of the samples and places the next one each time more than StartLength of arc has passed,
	/// counting down from 8 and alternating sides by StartWidth, raised by StartHeight. If the path
	/// ends first, it walks again from sample 0 for the rest. E.g. StartPositions 50 with 101
	/// samples starts at sample 50.
	/// </summary>
	void createStartpositions()
		{
		for(int i=1;i<9;i++)
		{
			if((!GameObject.Find("StartPosition"+i)))
			{
				GameObject go = new GameObject();
				go.name = "StartPosition"+i;
			}
		}
		PathLength = 0;
		int j=8;
		int dir = 1;

		for(int i=(int)(StartPositions/100*(interpolation.Count-1));i<interpolation.Count-1;i++)
		{
			PathLength += (interpolation[i+1] - interpolation[i]).magnitude;
			if(PathLength > StartLength)
			{
				GameObject go = GameObject.Find("StartPosition"+j);
				PathLength = 0;
				Vector3 forw =  Vector3.Cross(Forw[i],Up[i]);
				go.transform.position = interpolation[i] + forw*StartWidth * dir + Up[i]*StartHeight;
				go.transform.rotation = Quaternion.LookRotation( Forw[i]);
				// Gizmos drawing works here only because this method is called from OnDrawGizmos.
				Gizmos.DrawCube(go.transform.position,new Vector3(2,2,2));
				j--;
				dir*=-1;
			}
			if(j<1)
				break;
		}
		if(j>0)
		{
			PathLength = 0;
			{
				
				for(int i=0;i<interpolation.Count-1;i++)
				{
					PathLength += (interpolation[i+1] - interpolation[i]).magnitude;
					if(PathLength > StartLength)
					{
						GameObject go = GameObject.Find("StartPosition"+j);
						PathLength = 0;
						Vector3 forw =  Vector3.Cross(Forw[i],Up[i]);

						go.transform.position = interpolation[i] + forw*StartWidth * dir + Up[i]*StartHeight;
						go.transform.rotation = Quaternion.LookRotation( Forw[i]);
						Gizmos.DrawCube(go.transform.position,new Vector3(2,2,2));
						j--;
						dir*=-1;
					}
					if(j<1)
						break;
				}
			}
		}
	}
	/// <summary>
	/// Snapshot that FitTerrain restores before each fit.
	/// </summary>
	public void StoreTerrain()
	{
		OriginalTerrainHeights = Terra.terrainData.GetHeights(0, 0, Terra.terrainData.heightmapWidth,Terra.terrainData.heightmapHeight);

	}

	/// <summary>
	/// Restores or stores the original heights, then casts a ray down from the top of the terrain
	/// volume at each heightmap cell with the terrain collider off. Each hit's height, plus
	/// TerrainOffset and normalized by the terrain height, spreads to nearby cells with a falloff
	/// weight. A second pass averages partly weighted cells, and the last pass blends with the
	/// original heights by weight.
	/// </summary>
	public void FitTerrain()
	{
		if(OriginalTerrainHeights==null)
		{
			OriginalTerrainHeights = Terra.terrainData.GetHeights(0, 0, Terra.terrainData.heightmapWidth,Terra.terrainData.heightmapHeight);
		}
		else
		{
			Terra.terrainData.SetHeights(0, 0, OriginalTerrainHeights);
		}

		TerrainData terrainData = Terra.terrainData;
		Terra.collider.enabled = false;
		mc.enabled = false;

		mc.enabled = true;

		RaycastHit hit;
		int sx = terrainData.heightmapWidth;
		int sy = terrainData.heightmapHeight;
		float tx = terrainData.size.x/sx;
		float tz = terrainData.size.z/sy;
		float sInv = 1f/terrainData.size.y;
		float[,]  heights = terrainData.GetHeights(0,0,sx,sy);
		float[,] roadHeights = new float[sx,sy];
		float[,] smoothed = new float[sx,sy];
		float[,] weights = new float[sx,sy];
		float a = 0;
		for(int i=0;i<sx;i++)
		{
			for(int j=0;j<sy;j++)
			{
				// Unity heightmaps are indexed [z, x], so i steps along z and j along x.
				Vector3 vec = new Vector3((j+0.5f)*tx,terrainData.size.y,(i+0.5f)*tz);
				Ray r = new Ray(vec,-Vector3.up);

					if(Physics.Raycast(r,out hit,10000))
					{
						{
							roadHeights[i,j] = (hit.point.y+TerrainOffset)*sInv;
							for(int k=-TerrainSmoothing;k<TerrainSmoothing;k++)
							{
							for(int w=-TerrainSmoothing;w<TerrainSmoothing;w++)
							{
								if(i+k>0 && j+w>0 && i+k<terrainData.heightmapWidth && j+w<terrainData.heightmapHeight)
								{
									// The weight is 1 at the hit cell and falls to 0 at distance
									// TerrainSmoothing, e.g. 10, 3 and 4 give (100-9-16)/100 =
									// 0.75. A cell keeps the height of the hit that gives it the
									// largest weight.
									a = (float)(TerrainSmoothing*TerrainSmoothing - k*k - w*w)/(float)(TerrainSmoothing*TerrainSmoothing);
									if(a>weights[i+k,j+w])	
									{
									roadHeights[i+k,j+w] = roadHeights[i,j];
									weights[i+k,j+w] = a;
									}
								}

							}
							}
						}
					}
				}
			}
		for(int i=0;i<sx;i++)
		{
			for(int j=0;j<sy;j++)
			{
				int count = 0;
				float sum = 0;
				// Only partly covered cells are averaged, over a fixed window of plus or minus 10
				// cells of other partly covered cells. Such cells always have i and j above 0, so
				// the cell counts itself and count is at least 1.
				if(weights[i,j]>0.0f && weights[i,j]<1.0f)
				{
					for(int k=-10;k<=10;k++)
					{
					for(int w=-10;w<=10;w++)
					{
						if(i+k>0 && j+w>0 && i+k<terrainData.heightmapWidth && j+w<terrainData.heightmapHeight && weights[i+k,j+w]!=1.0f && weights[i+k,j+w]!=0.0f)
						{
							sum +=roadHeights[i+k,j+w];
							count++;
						}
					}
					}
					smoothed[i,j] = sum/count;
				}
				else
				{
					smoothed[i,j] = roadHeights[i,j];
				}
			}
		}
		for(int i=0;i<sx;i++)
		{
			for(int j=0;j<sy;j++)
			{
				// Weight 1 takes the road height and weight 0 keeps the terrain; weight 0.75 with
				// road 0.2 and terrain 0.4 gives 0.25.
				heights[i,j] = smoothed[i,j]*weights[i,j] + heights[i,j]*(1-weights[i,j]);
			}
		}
		terrainData.SetHeights(0, 0, heights);
		Terra.collider.enabled = true;
	}
	/// <summary>
	/// Clears a 1024x1024 texture to transparent, then casts a ray down from 1000 above LevelOrigin
	/// for each pixel across the LevelOrigin to LevelMax rectangle. Pixels whose ray hits are
	/// painted half-transparent white. Pixel i maps to x and j to z.
	/// </summary>
	public void createMiniMap()
	{
		if(miniMap==null)
			miniMap = new Texture2D(1024,1024,TextureFormat.ARGB32,false);
		Color col0 = new Color(0,0,0,0);

		if(col==null || col.Length<1024*1024)
		{
			col = new Color[1024*1024];
		}
		for(int i=0;i<col.Length;i++)
		{
			col[i] = col0;
		}
		miniMap.SetPixels(0, 0, 1024, 1024, col);
		miniMap.Apply();
		GameObject levelOrigin = GameObject.Find("LevelOrigin"); 
		GameObject levelMax = GameObject.Find("LevelMax"); 
		// The terrain collider is turned off so the rays hit only the road collider.
		Terra.collider.enabled = false;
		mc.enabled = false;
		mc.enabled = true;
		RaycastHit hit;
		int sx = 1024;
		int sy = 1024;
		float tx = (levelMax.transform.position.x - levelOrigin.transform.position.x)/sx;
		float tz = (levelMax.transform.position.z - levelOrigin.transform.position.z)/sy;

		for(int i=0;i<sx;i++)
		{
			for(int j=0;j<sy;j++)
			{
				// E.g. origin x 0 and max x 2048 give tx 2, so pixel column 10 samples x = 20.
				Vector3 vec = new Vector3(levelOrigin.transform.position.x+i*tx,levelOrigin.transform.position.y+1000,levelOrigin.transform.position.z + j*tz);
				Ray r = new Ray(vec,-Vector3.up);
				Color col2 =  new Color(1f,1f,1f,0.5f);
				
				if(Physics.Raycast(r,out hit,10000))
				{
					miniMap.SetPixel(i,j,col2);
				}
			}
		}
		miniMap.Apply();
		
		Terra.collider.enabled = true;
	}
}
