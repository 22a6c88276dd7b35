/*
 * Turns a fraction of a polyline's total length into a world position and can turn the unit to
 * face along the path. Segments precomputes each segment length and their sum. GetPositionPath
 * adds up segment lengths until they pass the requested distance, then interpolates inside that
 * segment and stores its endpoints for GetDirection. Player units rotate a separate transform and
 * record their previous forward vector.
 */
using UnityEngine;
using App.Scene.Battle.UI;
using App.Define.Battle;

namespace App.Scene.Battle.Unit{
	public sealed class Segments{
		public float[] lenghts;
		public float totalLenghtPath;

		public Segments(Vector3[] path){
			// A path of n points gives n - 1 segments, so a single point gives no segments and a
			// total of 0.
			lenghts = new float[path.Length - 1];
			for(int i=0 ; i < path.Length - 1 ; i++){
				lenghts[i] = Vector3.Distance(path[i], path[i+1]);
				totalLenghtPath += lenghts[i];
			}
		}

		/// <summary>
		/// Sums the segments before indexFrom; with lengths {3, 4, 5}, indexFrom 2 gives 7 and
		/// indexFrom 0 gives 0.
		/// </summary>
		public float GetLenghtPreviousSegments(int indexFrom){
			float lenght = 0;
			for(int i= (indexFrom - 1) ; i >= 0 ; i--){
				lenght = lenght + lenghts[i];
			}
			return lenght;
		}
		
	}

	public sealed class PathMovement{
		public float totalLenghtPath;
		public Vector3[] path;
		public Segments segments;
		private int lastSegmentLookAt;
		private int currentSegmnet;
		private bool lookToPath;
		private Transform target;
		private float lenghtToMove;
		private float lenghtMoved;
		private Vector3 initPosSegment;
		private Vector3 endPosSegment;
		private bool isPlayer;

		public PathMovement(Transform target, Vector3[] path, bool lookToPath){
			this.target = target;		
			currentSegmnet = 0;
			lastSegmentLookAt = -1;
			this.lookToPath = lookToPath;
			this.path = path;
			isPlayer = target.GetComponent<UnitPlayer>() != null;
			segments = new Segments(path);
			totalLenghtPath = segments.totalLenghtPath;
		}

		/// <summary>
		/// Before any GetPositionPath call has returned inside a segment, both points are zero and
		/// this returns the zero vector.
		/// </summary>
		public Vector3 GetDirection(){
			return (endPosSegment - initPosSegment).normalized;
		}

		public void ClearPath(){
			path = new Vector3[0];
		}

		public Vector3 GetPositionPath(float percentage){
			lenghtToMove = totalLenghtPath * percentage;
			lenghtMoved = 0;
			int length = path.Length - 1;

			// Example: lengths {3, 4, 5}, percentage 0.5, target distance 6; after i = 0 the total
			// is 3, after i = 1 it is 7 > 6, so the result lies 0.75 of the way along path[1] to
			// path[2].
			for(int i = 0; i < length; i++){
				lenghtMoved = lenghtMoved + segments.lenghts[i];
            	currentSegmnet = i;
				
				// Runs for each segment passed, so the unit ends up facing the segment it stops
				// in; lastSegmentLookAt skips repeated turns.
				if(lookToPath){
					LookAtPath();
				}				                                

				// The test is strict, so a point exactly on a boundary falls into the next
				// segment, and a percentage of 1 falls through to the last point.
				if(lenghtMoved > lenghtToMove){

					initPosSegment = path[i];
					endPosSegment =	path[i+1];
					
					if(isPlayer){
						MasterController.Instance.unitsController.GetActivePlayer().previousForward = MasterController.Instance.unitsController.GetActivePlayer().PlayerForward;
					}
								
					// Same as the general formula, since no segments come before index 0.
					if(i == 0){
						return Vector3.Lerp(initPosSegment, endPosSegment, lenghtToMove / segments.lenghts[i]);
					}else{
						return Vector3.Lerp(initPosSegment, endPosSegment, (lenghtToMove - segments.GetLenghtPreviousSegments(i)) / segments.lenghts[i]);
					}
				}
			}

			return path[path.Length - 1];
		}

		private void LookAtPath(){
			if(lastSegmentLookAt != currentSegmnet){
                lastSegmentLookAt = currentSegmnet;
				
				if(isPlayer){
					// The offset is added to the current position to give a point to look at;
					// players turn this child transform instead of the root.
					target.GetComponent<UnitPlayer>().PlayerTransformRotation.LookAt(target.position + path[currentSegmnet + 1] - path[currentSegmnet]);								
				}else{
					target.LookAt(target.position + path[currentSegmnet + 1] - path[currentSegmnet]);								
				}				
			}
		}
	}
}
