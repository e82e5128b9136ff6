/*
 * Turns touch or left-mouse input into recognised gesture shapes while the game is in its Game or
 * Book state. Update starts a DetectRoutine when none is in progress and no gesture is being
 * detected. It hands the unstarted enumerator to an OnGestureStarted or OnBookGestureStarted
 * subscriber if one exists, and otherwise runs it as its own coroutine. Each frame the routine
 * tracks up to two TouchLines of corner points, draws them as Vectrosity lines and, when something
 * changed, yields a GestureData. That result comes from ProcessDetectionSingle,
 * ProcessDetectionDouble or ProcessDetectionBook. Every result of one gesture carries the same
 * random id, and the lines are destroyed once input stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;

using Vectrosity;

public class GestureDetect : MonoBehaviour
{
	public const float BOOK_TIME_SCALE = 0.05f;

	/// <summary>
	/// World-space length a segment needs before a sharp turn may start a new corner; a line
	/// shorter than this still follows the camera.
	/// </summary>
	public const float MIN_SEGMENT_LENGTH = 0.5f;
	/// <summary>
	/// Samples that moved less than this in world units since the previous accepted sample are
	/// ignored.
	/// </summary>
	private const float MIN_DETECT_DELTA  = 0.15f;
	/// <summary>
	/// Divisor turning per-frame movement into colour fade progress: with 1, moving 0.25 units
	/// advances the fade by a quarter.
	/// </summary>
	private const float COLOR_CHANGE_DELTA = 1f;

	private static readonly Color defaultColor     = new Color(135f / 255f, 206f / 255f, 250f / 255f);
	public static readonly  Color stevenColor      = new Color(255f / 255f, 102f / 255, 204f / 255);
	public static readonly  Color amethystColor    = new Color(153f / 255f, 102f / 255, 204f / 255);
	public static readonly  Color pearlColor       = new Color(153f / 255f, 255f / 255, 204f / 255);

	private static readonly Dir[] hourglassDirs    = new Dir[] { Dir.Right, Dir.DownLeft, Dir.Right, Dir.UpLeft };
	private static readonly Dir[] hourglassDirsRev = new Dir[] { Dir.Left, Dir.DownRight, Dir.Left, Dir.UpRight };

	private static readonly Dir[] starDirs = new Dir[] { Dir.UpRight, Dir.DownRight, Dir.UpLeft, Dir.Right, Dir.DownLeft };
	private static readonly Dir[] starDirsRev = new Dir[] { Dir.UpLeft, Dir.DownLeft, Dir.UpRight, Dir.Left, Dir.DownRight };

	/// <summary>
	/// Frames during which new gestures are rejected; LateUpdate lowers it by one per frame.
	/// </summary>
	public static int  inputDelay             = 0;


	/// <summary>
	/// Indexed by casting a GestureShape to int, so slot i colours the shape whose value is i; the
	/// trailing names label each slot.
	/// </summary>
	private readonly Color[] shapeColors = new Color[] {
		defaultColor,		//Unknown
		defaultColor,		//None
		defaultColor,		//Line
		Color.magenta,		//WindUpLine
		Color.magenta,		//PullBackLine
		stevenColor,		//Tap
		amethystColor,		//Circle
		amethystColor,		//UpArrow
		amethystColor,		//DownArrow
		stevenColor,		//Pinch
		Color.clear,		//PullBack
		Color.red			/*Spread*/};

	private readonly Color bookShapeColor = Color.black;

	/// <summary>
	/// Added to every drawn point; Awake sets it to 5 units along the camera's back direction,
	/// toward the camera.
	/// </summary>
	private Vector3      lineOffset;
	private Texture2D    lineTexture;
	private Texture2D    endcapTexture;
	private Texture2D    endcapTextureFlipped;
	private int          lineLayer;

	/// <summary>
	/// Set when DetectRoutine's first step runs and cleared when it finishes or rejects the input;
	/// Update starts nothing while it is true.
	/// </summary>
	public static bool   detectInProgress     = false;

	/// <summary>
	/// Once a detection returns PullBack this stays true for the rest of the gesture, forcing
	/// detection every frame and PullBack results; DetectRoutine resets it.
	/// </summary>
	private bool         pullbackOverride     = false;

#pragma warning disable 414
	/// <summary>
	/// Subscribers receive the enumerator unstarted, so the gesture only advances if they step it.
	/// </summary>
	public static event GestureStartedHandler OnGestureStarted;
	public static event GestureStartedHandler OnBookGestureStarted;
#pragma warning restore 414

	#region Events

	public void Awake()
	{
		// The gather loop adds both Input.touches and the mouse, so simulated mouse input would
		// report a finger twice; OnDestroy restores the setting.
		Input.simulateMouseWithTouches = false;
		inputDelay = 0;

		lineLayer           = LayerMask.NameToLayer("UI Overlay");
		lineTexture         = Resources.Load<Texture2D>("GlyphTextureTile");
		endcapTexture       = Resources.Load<Texture2D>("GlyphTextureEndCap");
		endcapTextureFlipped = Resources.Load<Texture2D>("GlyphTextureEndCapFlipped");
		// Lines refer to this end cap by name, so it must exist before any TouchLine is created;
		// OnDestroy removes it.
		VectorLine.SetEndCap("GestureLineCap", EndCap.Both, -0.3f, lineTexture, endcapTexture, endcapTextureFlipped);

		// Computed once from the camera's rotation here, so later camera rotation is not
		// reflected.
		lineOffset          = Camera.main.transform.rotation * Vector3.back * 5;
	}

	public void Start()
	{
		detectInProgress= false;
	}

	public void Update()
	{
		bool inputAllowed = (GM.state == GM.GameState.Game || GM.state == GM.GameState.Book);

		if (inputAllowed && !detectInProgress)
		{
			if (Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				if (OnGestureStarted != null && GM.state == GM.GameState.Game)
				{
					OnGestureStarted(DetectRoutine(GM.state));
				}
				else if (OnBookGestureStarted != null && GM.state == GM.GameState.Book)
				{
					OnBookGestureStarted(DetectRoutine(GM.state));
				}
				else
				{
					StartCoroutine(DetectRoutine(GM.state));
				}
			}
		}
	}

	private void LateUpdate()
	{
		if (inputDelay > 0)
		{
			inputDelay--;
		}
	}

	public void OnDestroy()
	{
		Input.simulateMouseWithTouches = true;

		VectorLine.RemoveEndCap("GestureLineCap");

		// The events are static and would otherwise keep subscribers after this component is gone.
		OnGestureStarted = null;
		OnBookGestureStarted = null;
	}

	#endregion

	private bool AnyPointerOverGameObject()
	{
		// Any raycast hit at the pointer position under any EventSystem raycaster counts, and
		// DetectRoutine then ignores the gesture.
		var eventData = new PointerEventData(EventSystem.current);
		// Touches are not simulated as the mouse here (see Awake), so a finger is read from the touches.
		eventData.position = Input.touchCount > 0 ? Input.touches[0].position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);
		return (results.Count > 0);
	}

	/// <summary>
	/// Yields null on frames with nothing to report and a GestureData (or null from book detection
	/// before the release) when detection runs. The loop also runs on the mouse-up frame so the
	/// Ended phase is seen.
	/// </summary>
	private IEnumerator<GestureData> DetectRoutine(GM.GameState detectState)
	{
		detectInProgress    = true;
		pullbackOverride    = false;
		// Range's int upper bound is exclusive, giving 111111 to 999998; every yielded result of
		// this gesture gets it.
		int inputId = UnityEngine.Random.Range(111111, 999999);

		// A rejected gesture still waits for full release, so a press that began over UI cannot
		// turn into a gesture later in the same hold.
		if (inputDelay > 0 || AnyPointerOverGameObject()
		    || GM.state != detectState)
		{
			while (Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				yield return null;
			}
			detectInProgress= false;
			yield break;
		}

		bool book = (detectState == GM.GameState.Book);
		var camTr = Camera.main.transform;
		var camPrevPos = camTr.position;
		// Touches whose fingerId is at or above this count are skipped, so book gestures use one
		// line and Game gestures use two.
		int maxTouchLines = (book ? 1 : 2);
		TouchLine[] touchLines = new TouchLine[maxTouchLines];

		bool anyEnded = false;
		bool allEnded = false;

		while (Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			// After every line has ended the routine only waits for release, without drawing or
			// detecting.
			if (allEnded)
			{
				yield return null;
			}
			else
			{
				var touches = new List<TouchWrapper>();
				//Gather all the current touches
				bool triggerDetect = false;
				foreach (Touch touch in Input.touches)
				{
					touches.Add(new TouchWrapper(touch));
				}

				if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				{
					touches.Add(new MouseTouchWrapper());
				}

				foreach (TouchWrapper touch in touches)
				{
					if (touch.fingerId >= maxTouchLines)
					{
						continue;
					}
					TouchLine touchLine;

					//If we don't have a line to update for this touch, make a new one
					if (touchLines[touch.fingerId] == null)
					{
						Vector3 pos = GestureUtils.ScreenToWorldPos(touch.position);
						// segmentPoints starts with two copies of the start: index 0 is the first
						// corner and index numSegments (1) is the moving end, so numSegments stays
						// equal to Count - 1.
						touchLine = new TouchLine
						{
							segmentPoints = new List<Vector3>() { pos, pos },
							prevPos = pos,
							numSegments = 1,
							line = new VectorLine("TouchLine_" + touch.fingerId, new List<Vector3>() { pos + lineOffset },
													  20.0f, LineType.Continuous)
						};
						touchLine.line.color = shapeColors[(int)GestureShape.Unknown];
						touchLine.line.continuousTexture = true;
						touchLine.line.textureScale = 2f;
						touchLine.line.endCap = "GestureLineCap";
						touchLine.line.layer = lineLayer;

						// The line starts in the Unknown colour and fades toward the Unknown
						// colour, or black in book mode, as the finger moves.
						touchLine.SetTargetColor(book ? bookShapeColor : shapeColors[(int)GestureShape.Unknown]);

						touchLines[touch.fingerId] = touchLine;

						// Detecting on first contact reports a tap straight away.
						triggerDetect = true;
					}
					else
					{
						touchLine = touchLines[touch.fingerId];
					}

					if (!touchLine.ended)
					{
					//Keep a line that hasn't moved yet aligned with the moving camera
					if (touchLine.segmentPoints.Count == 2 && Vector3.Distance(touchLine.segmentPoints[0], touchLine.segmentPoints[1]) < MIN_SEGMENT_LENGTH)
					{
						// camPrevPos is only refreshed after all touches are handled, so every
						// line gets the same camera movement this frame.
						var camDollyDelta = camTr.position - camPrevPos;
						touchLine.segmentPoints[0] = touchLine.segmentPoints[0] + camDollyDelta;
						touchLine.segmentPoints[1] = touchLine.segmentPoints[1] + camDollyDelta;
						for (int l = 0; l < touchLine.line.points3.Count; l++)
						{
							touchLine.line.points3[l] = touchLine.line.points3[l] + camDollyDelta;
						}
					}

					Vector3 pos2 = GestureUtils.ScreenToWorldPos(touch.position);

					//Segment vector
					Vector3 prevIntPoint = touchLine.segmentPoints[touchLine.numSegments - 1];
					// intPoint is the moving end of the current segment and prevIntPoint its fixed
					// start corner.
					Vector3 intPoint     = touchLine.segmentPoints[touchLine.numSegments];
					Vector3 segmentVec   = intPoint - prevIntPoint;
					//Input point's vector relative to segment
					Vector3 inputVec     = pos2 - intPoint;
					//Input point's vector relative to previous point
					Vector3 prevInputVec = pos2 - touchLine.prevPos;

					//Mouse in particular spams touches even when not moved, so throw out the ones that are just a slight vibration
					if (prevInputVec.magnitude > MIN_DETECT_DELTA)
					{
						// For example, with the segment pointing right 2 units and the finger now
						// 0.8 straight up from its end, the angle is 90 and 0.8 > 0.5. pos2
						// becomes a new end and the old end a fixed corner. A shorter sharp move
						// leaves the corners unchanged.
						if (Vector3.Angle(segmentVec, inputVec) > 60f && segmentVec.magnitude > MIN_SEGMENT_LENGTH)
						{
							if (inputVec.magnitude > MIN_SEGMENT_LENGTH)
							{
								//Update points and markers
								touchLine.segmentPoints.Add(pos2);
								touchLine.numSegments++;

								triggerDetect = true;
							}
						}
						else
						{
							//Adjust end of line to match finger
							touchLine.segmentPoints[touchLine.numSegments] = pos2;
							touchLine.UpdateColorProgress(prevInputVec.magnitude / COLOR_CHANGE_DELTA);

							triggerDetect = true;
						}

						// The drawn line gets every accepted sample, while segmentPoints keeps
						// only corners and the moving end.
						touchLine.line.points3.Add(pos2 + lineOffset);

						touchLine.prevPos = pos2;
					}

					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || anyEnded)
					{
						// anyEnded ends every line processed after this one, so lifting one finger
						// ends both lines in a two-finger gesture.
						anyEnded = touchLine.ended = true;

						// Empty slots count as ended.
						allEnded = touchLines.All(tl => tl == null || tl.ended);

						//Trigger detect regardless in case it's just a tap
						triggerDetect = true;
					}
					}
					touchLine.line.Draw3D();
				}
				camPrevPos = camTr.position;

				//Process detection
				if (triggerDetect || pullbackOverride)
				{
					// pullbackOverride alone makes this branch run every frame after a PullBack.
					if (book)
					{
						var bookGesturedata = ProcessDetectionBook(touchLines[0].segmentPoints, allEnded);
						if (bookGesturedata != null)
						{
							bookGesturedata.id = inputId;
						}
						yield return bookGesturedata;
					}
					else
					{
						GestureData resultGestureData;

						// Whichever single slot exists is classified alone; two lines go to double
						// detection, and each line's fade target follows the result.
						if (touchLines[1] == null)
						{
							resultGestureData = ProcessDetectionSingle(touchLines[0].segmentPoints, allEnded);
							touchLines[0].SetTargetColor(shapeColors[(int)resultGestureData.shape]);
						}
						else if (touchLines[0] == null)
						{
							resultGestureData = ProcessDetectionSingle(touchLines[1].segmentPoints, allEnded);
							touchLines[1].SetTargetColor(shapeColors[(int)resultGestureData.shape]);
						}
						else
						{
							resultGestureData = ProcessDetectionDouble(touchLines[0].segmentPoints, touchLines[1].segmentPoints, allEnded);
							touchLines[0].SetTargetColor(shapeColors[(int)resultGestureData.shape]);
							touchLines[1].SetTargetColor(shapeColors[(int)resultGestureData.shape]);
						}

						if (resultGestureData.shape == GestureShape.PullBack)
						{
							pullbackOverride = true;
						}

						resultGestureData.id = inputId;
						yield return resultGestureData;
					}
				}
				else
				{
					yield return null;
				}
			}
		}
		// Runs once no touch, held button or release remains; the lines are destroyed before the
		// flag is cleared.
		foreach (TouchLine touchLine in touchLines)
		{
			if (touchLine != null)
			{
				VectorLine.Destroy(ref touchLine.line);
			}
		}
		detectInProgress = false;
	}

	/// <summary>
	/// Classifies one line by its number of segments (Count - 1) and returns start and end points
	/// chosen per shape.
	/// </summary>
	private GestureData ProcessDetectionSingle(List<Vector3> segmentPoints, bool final)
	{
		int numSegments = (segmentPoints.Count - 1);

		GestureShape resultShape = GestureShape.Unknown;

		Vector3 startPoint = segmentPoints[0];
		Vector3 endPoint   = segmentPoints.Last();

		//Check if line: all segments remain on same angle
		bool isLine = true;
		// The z of the cross of unit segments is the sine of the turn, so 0.18 allows about 10
		// degrees. A full reversal has sine 0, so a back-and-forth stroke still counts as a line.
		if (numSegments > 1)
		{
			for (int i = 2; i < segmentPoints.Count; i++)
			{
				var prevSegment     = Vector3.Normalize(segmentPoints[i - 1] - segmentPoints[i - 2]);
				var newSegment      = Vector3.Normalize(segmentPoints[i] - segmentPoints[i - 1]);
				var zVecOrthogonal  = Vector3.Cross(prevSegment, newSegment);
				float zNormal       = Mathf.Abs(zVecOrthogonal.z);

				if (zNormal > 0.18f)
				{
					isLine = false;
					break;
				}
			}
		}

		// With pullbackOverride the distance is measured to the latest point. Holding LeftShift or
		// LeftAlt turns the result into PullBack or Pinch.
		if (numSegments == 1 || pullbackOverride)
		{
			Vector3 pullbackPoint = (!pullbackOverride ? segmentPoints[1] : segmentPoints.Last());
			Vector3 touchDelta = pullbackPoint - segmentPoints[0];

			if (touchDelta.magnitude > 1f)
			{
				if (Input.GetKey(KeyCode.LeftShift) || pullbackOverride)
				{
					resultShape = GestureShape.PullBack;
				}
				else if (Input.GetKey(KeyCode.LeftAlt))
				{
					resultShape = GestureShape.Pinch;
				}
				else
				{
					resultShape = GestureShape.Line;
				}

				startPoint = segmentPoints[0];
				endPoint = pullbackPoint;
			}
			//Tap
			else
			{
				if (Input.GetKey(KeyCode.LeftShift))
				{
					resultShape = GestureShape.PullBack;
				}
				else if (Input.GetKey(KeyCode.LeftAlt))
				{
					resultShape = GestureShape.Pinch;
				}
				else
				{
					resultShape = GestureShape.Tap;
				}
				// A tap is reported at the midpoint of its start and end, both start and end
				// points.
				startPoint = (segmentPoints[0] + segmentPoints[1]) * 0.5f;
				endPoint = startPoint;
			}
		}
		//Check if the shape is a line: All touch points are the same as the same angle
		else if (numSegments == 2)
		{	
			// Two collinear segments can only be a stroke and its reversal, reported from the
			// start to the turn point.
			if (isLine)
			{
				resultShape = GestureShape.PullBackLine;

				startPoint = segmentPoints[0];
				endPoint   = segmentPoints[1];
			}
			//Check for other shapes
			else
			{
				//Up/Down arrow
				var start1Seg = SegmentVertDirection(segmentPoints[0], segmentPoints[1]);
				var start2Seg = SegmentVertDirection(segmentPoints[1], segmentPoints[2]);

				if (start1Seg == Dir.Up && start2Seg == Dir.Down)
				{
					resultShape = GestureShape.UpArrow;
				}
				else if (start1Seg == Dir.Down && start2Seg == Dir.Up)
				{
					resultShape = GestureShape.DownArrow;
				}

				startPoint = endPoint = segmentPoints[1];
			}
		}

		//Rotation-based shapes
		else if (numSegments >= 3)
		{
			//Wind up line
			if (isLine)
			{
				resultShape = GestureShape.WindUpLine;
			}
			//Check other shapes besides the line
			else
			{
				//Check for a circle
				var bounds2D = new Bounds(segmentPoints[0], Vector3.zero);
				foreach (Vector3 point in segmentPoints)
				{
					bounds2D.Encapsulate(point);
				}
				startPoint = bounds2D.center;
				// The end point sits at the circle's right edge, using the bounds' half-width as
				// the radius.
				endPoint = (bounds2D.center + new Vector3(bounds2D.extents.x, 0f));


				int dir = 0;
				float totalAngle = 0f;
				for (int i = 1; i < segmentPoints.Count; i++)
				{
					var p1 = (Vector2)(segmentPoints[i - 1] - bounds2D.center);
					var p2 = (Vector2)(segmentPoints[i]     - bounds2D.center);

					// Only agreement of signs matters, so which way maps to -1 is irrelevant.
					int turn = (Vector3.Cross(p1, p2).z) > 0f ? -1 : 1;
					float angle = Vector2.Angle(p1, p2);

					dir += turn;
					totalAngle += angle;

					//All segments so far turn the same way
					if (Mathf.Abs(dir) == i)
					{
						if (totalAngle > 300)
						{
							resultShape = GestureShape.Circle;
							break;
						}
						else
						{
							if (i < 5)
							{
								resultShape = GestureShape.Unknown;
							}
							else
							{
								resultShape = GestureShape.None;
								break;
							}
						}
					}
					else
					{
						resultShape = GestureShape.None;
						break;
					}
				}
			}
		}
		return new GestureData(resultShape, startPoint, endPoint, segmentPoints.ToArray(), final);
	}

	private GestureData ProcessDetectionDouble(List<Vector3> firstSegmentPoints, List<Vector3> secondSegmentPoints, bool final)
	{
		GestureShape 	resultShape = GestureShape.Unknown;
		Vector3 		startPoint1 = firstSegmentPoints[0],
						startPoint2 = secondSegmentPoints[0],
						endPoint1 	= firstSegmentPoints.Last(),
						endPoint2 	= secondSegmentPoints.Last();


		var startVec = (secondSegmentPoints[0] - firstSegmentPoints[0]);
		var endVec = (endPoint2 - endPoint1);

		//Vectors formed from each finger's start and end points
		var firstDelta 	 = endPoint1 - firstSegmentPoints[0];
		var secondDelta  = endPoint2 - secondSegmentPoints[0];

		//Average length of the two legs formed by the touch points
		float averageLegLength = (firstDelta.magnitude + secondDelta.magnitude) / 2f;
		//Angle between the touch legs
		float touchAngle = Vector3.Angle(firstDelta, secondDelta);

		//Pullback. Angle between legs is low, and members are similar size
		if (pullbackOverride || (touchAngle < 30 && ((startVec.magnitude / endVec.magnitude) < 2f) && ((endVec.magnitude / startVec.magnitude) < 2f)))
		{
			resultShape = GestureShape.PullBack;
			startPoint1 = (firstSegmentPoints[0] + secondSegmentPoints[0]) / 2f;
			startPoint2 = (endPoint1 + endPoint2) / 2f;
		}
		//Pinch
		else if (touchAngle > 150)
		{
			float startEndDiff = startVec.magnitude - endVec.magnitude;
			if (startEndDiff > averageLegLength)
			{
				resultShape = GestureShape.Pinch;
				startPoint1 = firstSegmentPoints[0];
				startPoint2 = secondSegmentPoints[0];
			}
			//Spread
			else if ((endVec.magnitude - startVec.magnitude) > averageLegLength)
			{
				resultShape = GestureShape.Spread;
				startPoint1 = (firstSegmentPoints[0] + secondSegmentPoints[0]) / 2f;
				startPoint2 = endPoint1;
			}
		}
		else
		{
			resultShape = GestureShape.None;
		}

		// Only the first finger's points are returned.
		return new GestureData(resultShape, startPoint1, startPoint2, firstSegmentPoints.ToArray(), final);
	}

	/// <summary>
	/// Vertical if rise exceeds half the run: dx 2, dy 1.5 gives 1.5 &gt; 1, so Up.
	/// </summary>
	private Dir SegmentVertDirection(Vector3 start, Vector3 end)
	{
		float yDiff = end.y - start.y;
		float xDiff = end.x - start.x;
		if (Mathf.Abs(yDiff) > Mathf.Abs(xDiff) * 0.5f)
		{
			return (yDiff > 0 ? Dir.Up : Dir.Down);
		}
		return Dir.None;
	}

	private Dir SegmentHoriDirection(Vector3 start, Vector3 end)
	{
		float yDiff = end.y - start.y;
		float xDiff = end.x - start.x;
		if (Mathf.Abs(xDiff) > Mathf.Abs(yDiff) * 0.5f)
		{
			return (xDiff > 0 ? Dir.Right : Dir.Left);
		}
		return Dir.None;
	}

	/// <summary>
	/// Eight 45-degree sectors measured from +x; Angle is 0 to 180, so the y sign picks up or down
	/// and equal y counts as down. Delta (1, 1) is 45 degrees, UpRight.
	/// </summary>
	private Dir SegmentDirection(Vector3 start, Vector3 end)
	{
		Vector3 delta = (end - start);
		//Rightmost angle
		float angle = Vector3.Angle(Vector3.right, delta);
		bool yDown  = !(end.y > start.y);

		if (angle < 22.5f)
			return Dir.Right;
		else if (angle < 67.5f)
			return (yDown ? Dir.DownRight : Dir.UpRight);
		else if (angle < 112.5f)
			return (yDown ? Dir.Down : Dir.Up);
		else if (angle < 157.5f)
			return (yDown ? Dir.DownLeft : Dir.UpLeft);
		else
			return Dir.Left;
	}

	/// <summary>
	/// Returns null until the gesture ends, then classifies 3 to 5 segments; the result is always
	/// final. Closed means the last point lies within 1 unit of the first.
	/// </summary>
	private GestureData ProcessDetectionBook(List<Vector3> segmentPoints, bool final)
	{
		if (!final)
		{
			return null;
		}

		int numSegments = (segmentPoints.Count - 1);

		GestureShape resultShape = GestureShape.Unknown;

		Vector3 startPoint = segmentPoints[0];
		Vector3 endPoint   = segmentPoints.Last();

		if (numSegments > 2 && numSegments < 6)
		{
			var closed = Vector3.Distance(segmentPoints[0], segmentPoints.Last()) < 1f;
			var segmentDirs = new Dir[numSegments];
			for (int i = 0; i < numSegments; i++)
			{
				segmentDirs[i] = SegmentDirection(segmentPoints[i], segmentPoints[i + 1]);
			}

			//3 segments: closed triangle, or alternating odd-even-odd
			if (numSegments == 3)
			{
				if (closed)
				{
					resultShape = GestureShape.Illusion;
					startPoint = (segmentPoints[0] + segmentPoints[1] + segmentPoints[2]) / 3;
					endPoint = startPoint;
				}
				else
				{
					//Vertical line
					bool showResult = true;
					// With Dir's values, axis directions are odd and diagonals even, so Right,
					// DownLeft, Right passes.
					showResult = ((int)(segmentDirs[0]) % 2 == 1);
					showResult = showResult && ((int)(segmentDirs[1]) % 2 == 0);
					showResult = showResult && ((int)(segmentDirs[2]) % 2 == 1);
					if (showResult)
					{
						resultShape = GestureShape.Sequence;
						startPoint = (segmentPoints[1] + segmentPoints[2]) / 2;
						endPoint = startPoint;
					}
				}
			}

			//Time, 4 segs, closed loop
			else if (numSegments == 4 && closed)
			{
				bool showResult = true;
				bool showResultRev = true;
				// The hourglass traced from its top-left corner goes Right, DownLeft, Right,
				// UpLeft. The list is tested against it and its reverse, calling Rotate between
				// attempts, at most numSegments times.
				List<Dir> actualSegments = new List<Dir>(segmentDirs);

				//Rotate dirs
				for (int i = 0; i < numSegments; i++)
				{
					showResult = showResultRev = true;

					for (int s = 0; s < numSegments; s++)
					{
						showResult = showResult && (actualSegments[s] == hourglassDirs[s]);
						showResultRev = showResultRev && (actualSegments[s] == hourglassDirsRev[s]);
					}
					if (showResult || showResultRev)
					{
						break;
					}
					else
					{
						actualSegments.Rotate();
					}
				}

				if (showResult || showResultRev)
				{
					resultShape = GestureShape.Time;
					startPoint = (segmentPoints[0] + segmentPoints[1] + segmentPoints[2] + segmentPoints[3]) / 4;
					endPoint = startPoint;
				}
			}

			//Navigation
			else if (numSegments == 5)
			{
				if (closed)
				{
					bool showResult = true;
					bool showResultRev = true;
					List<Dir> actualSegments = new List<Dir>(segmentDirs);
					int a;
					//Get rid of extraneous directions
					for (a = 0; a < actualSegments.Count; a++)
					{
						if (actualSegments[a] == Dir.Up)
						{
							actualSegments[a] = (segmentPoints[a + 1].x > segmentPoints[a].x ? Dir.UpRight : Dir.UpLeft);
						}
						else if (actualSegments[a] == Dir.Down)
						{
							actualSegments[a] = (segmentPoints[a + 1].x > segmentPoints[a].x ? Dir.DownRight : Dir.DownLeft);
						}
					}
					//rotate navigation to match known shape(s)
					for (a = 0; a < numSegments; a++)
					{
						showResult = showResultRev = true;

						for (int s = 0; s < numSegments; s++)
						{
							// starDirs is a five-pointed star traced from its lower-left point.
							showResult = showResult && (actualSegments[s] == starDirs[s]);
							showResultRev = showResultRev && (actualSegments[s] == starDirsRev[s]);
						}
						if (showResult || showResultRev)
						{
							break;
						}
						else
						{
							actualSegments.Rotate();
						}
					}
					if (showResult || showResultRev)
					{
						resultShape = GestureShape.Navigation;
					}
				}
			}
		}

		return new GestureData(resultShape, startPoint, endPoint, segmentPoints.ToArray(), true);
	}

	/// <summary>
	/// ProcessDetectionBook's parity test uses these values, with None 0, axis directions odd and
	/// diagonals even, so reordering would change Sequence detection.
	/// </summary>
	private enum Dir
	{
		None,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft,
		Up,
		UpRight
	}

	public delegate void GestureStartedHandler(IEnumerator<GestureData> gestureRoutine);

	/// <summary>
	/// One tracked finger: its corner points, its drawn line and its colour fade state.
	/// </summary>
	private class TouchLine
	{
		public List<Vector3> segmentPoints;
		public Vector3       prevPos;
		public int           numSegments;
		public bool          ended;

		public VectorLine    line;
		private float        colorProgress;
		private Color        prevColor;
		private Color        targetColor;

		public TouchLine()
		{
		}

		public void SetTargetColor(Color newColor)
		{
			// The fade only restarts when the target changes, starting from the line's current
			// colour, so an unchanged result every frame does not reset it.
			if (targetColor != newColor)
			{
				prevColor = line.color;
				targetColor = newColor;
				colorProgress = 0f;
			}
		}

		public void UpdateColorProgress(float progress)
		{
			// Progress may overshoot 1 on the last step; Lerp clamps, and updates stop once it
			// reaches 1.
			if (colorProgress < 1f)
			{
				colorProgress += progress;
				line.color = Color.Lerp(prevColor, targetColor, colorProgress);
			}
		}
	}

	/// <summary>
	/// Gives touches and the mouse one interface; the parameterless constructor serves
	/// MouseTouchWrapper.
	/// </summary>
	private class TouchWrapper
	{
		Touch touch;

		public TouchWrapper(Touch touch)
		{
			this.touch = touch;
		}

		public TouchWrapper()
		{
		}

		public virtual int fingerId
		{
			get { return touch.fingerId; }
		}

		public virtual Vector2 position
		{
			get { return touch.position; }
		}

		public virtual TouchPhase phase
		{
			get { return touch.phase; }
		}
	}

	private class MouseTouchWrapper : TouchWrapper
	{
		public MouseTouchWrapper()
		{
		}

		public override int fingerId
		{
			get { return 0; }
		}

		public override Vector2 position
		{
			get { return Input.mousePosition; }
		}

		/// <summary>
		/// Reporting Ended on release is why DetectRoutine keeps looping while GetMouseButtonUp is
		/// true.
		/// </summary>
		public override TouchPhase phase
		{
			get
			{
				if (Input.GetMouseButtonDown(0))
				{
					return TouchPhase.Began;
				}
				else if (Input.GetMouseButtonUp(0))
				{
					return TouchPhase.Ended;
				}
				else
				{
					return TouchPhase.Moved;
				}
			}
		}
	}
}
