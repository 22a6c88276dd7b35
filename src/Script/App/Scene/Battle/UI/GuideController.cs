/*
 * Draws an aiming guide over a precomputed shot path. ShowPath sizes a straight arrow from a
 * strength value, while ShowGuideLine hides that arrow and builds a trail of marker objects with a
 * head piece from the ray-cast path and its collisions. InitData must run first, because it
 * creates the lists, loads the marker prefab and derives the marker spacing. SetColor and
 * SetLayerGuideMidle only affect markers spawned after they are called, because color and layer
 * are applied when each marker is instantiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Scene.Battle.UI;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Unit.RayCast;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class GuideController : MonoBehaviour
	{
		const int MAX_REFLECT_CNT = 1;
		const float GUIDE_MIDDLE_INTERVAL = 0.2f;

		[SerializeField] Transform baseGuide;
		[SerializeField] Transform headGuide;
		[SerializeField] LineRenderer lineRenderer;
		[SerializeField] Transform arrowGuide;
		[SerializeField] Material arrowMaterialPenetration;
		[SerializeField] Material arrowMaterialReflection;

		List<Vector3> shortPath;
		GameObject guidePrefab;
		List<GameObject> midles;
		float guideMiddleDistance;
		Gradient guideMidleGradient;
		GradientColorKey[] colorKeysReflection;
		GradientColorKey[] colorKeysPenetration;
		GradientAlphaKey[] alfaKeys;
		int guideLayer;

		void Update()
		{
			// Each frame the texture is tiled twice per world unit of the current trail length, so
			// the stripes keep a fixed density as the path grows or shrinks.
			lineRenderer.material.SetTextureScale("_MainTex", new Vector2(CalculateLenghtPath() * 2, 1f));
		}

		public void InitData()
		{
			shortPath = new List<Vector3>();
			midles = new List<GameObject>();
			InitGradient();
			guidePrefab = Resources.Load<GameObject>(PrefabDirectoryPath.Battle.StringValue() + "guide_midle");
			// Spacing between marker centres is the prefab's rendered width plus a 0.2 gap, so
			// neighbouring markers never overlap.
			guideMiddleDistance = guidePrefab.GetComponent<Renderer>().bounds.size.x + GUIDE_MIDDLE_INTERVAL;
			guideLayer = LayerMask.NameToLayer(Layers.Player.StringValue());
			arrowGuide.gameObject.SetActive(true);
		}

		public void SetArrowMaterial(CollisionType type)
		{
			if (type == CollisionType.penetration)
				arrowGuide.GetComponent<Renderer>().material = arrowMaterialPenetration;
			else if (type == CollisionType.reflection)
				arrowGuide.GetComponent<Renderer>().material = arrowMaterialReflection;
		}

		public void ShowPath(float strength, float length)
		{
			// Strength is capped at a tenth of the length. For example, length 30 caps strength at
			// 3, which gives an arrow scale of (0.4, 0.1, 3) pushed forward to z = 15.
			if (strength > length / 10)
			{
				strength = length / 10;
			}
			arrowGuide.localScale = new Vector3(0.1f + (strength * 0.1f), 0.1f, strength);
			arrowGuide.localPosition = new Vector3(0f, 0f, strength * 5f);
			ClearGuideLine();
		}

		public void ShowGuideLine(RayCastPlayer rayCastPlayer, float length, int reflectionCount)
		{
			ShowArrowGuideLine(false);
			shortPath = CreateGuideLine(rayCastPlayer, length, reflectionCount);
			if (shortPath.Count > 1)
			{
				CreateGuideMidleObj();
				Vector3 headPosition = shortPath[shortPath.Count - 1];
				Vector3 headForward = (shortPath[shortPath.Count - 1] - shortPath[shortPath.Count - 2]).normalized;
				headGuide.rotation = Quaternion.LookRotation(headForward);
				// The head sits on the last sampled point, faces along the final step, and is
				// nudged 0.1 further forward.
				headGuide.position = headPosition + headForward * 0.1f;
			}
		}

		public void ClearGuideLine()
		{
			// The line renderer is emptied on every call, but the markers are destroyed only when
			// some exist.
			lineRenderer.SetVertexCount(0);
			if (midles.Count == 0) return;
			midles.ForEach(x => Destroy(x));
			midles.Clear ();
		}

		public void ShowArrowGuideLine(bool isShow)
		{
			arrowGuide.gameObject.SetActive(isShow);
		}

		float CalculateLenghtPath()
		{
			float lenght = 0f;
			// The sum runs over consecutive points, so a path with zero or one point has length 0.
			for (int i = 0; i < shortPath.Count - 1; i++)
			{
				lenght += Vector3.Distance(shortPath[i], shortPath[i + 1]);
			}

			return lenght;
		}

		List<Vector3> CreateGuideLine(RayCastPlayer rayCastPlayer, float maxLenght, int maxReflectionCount = MAX_REFLECT_CNT)
		{
			var path = rayCastPlayer.pathPositionsList;
			var collisions = rayCastPlayer.hitMovementList.GetHitMovements();

			var currentReflectionCount = 0;

			var currentLenth = 0f;
			var list = new List<Vector3>();
			if (path.Count < 2) return list;
			list.Add(path[0]);
			for (int i = 0; i < path.Count - 1; i++)
			{
				// The length check happens before a segment is added, so the last accepted segment
				// can run past maxLenght.
				if (currentLenth >= maxLenght)
					break;
				var distance = Vector3.Distance(path[i], path[i + 1]);
				currentLenth += distance;

				// The check comes before the increment, so the segment that ends in the bounce
				// exceeding the limit is still drawn. With a limit of 1 and walls at the end of
				// segments 0 and 1, both are drawn and segment 2 onward are skipped.
				if (maxReflectionCount >= currentReflectionCount)
				{
					if (collisions.Count > i && collisions[i].colliderObject != CollideObjectType.player)
					{
						// A hit counts as a bounce unless it is the player, or an enemy the shot
						// passes through.
						if (collisions [i].colliderObject != CollideObjectType.enemy || !rayCastPlayer.GoThroughEnemies)
							currentReflectionCount++;
					}

					// Only whole spacings fit. For example, a segment of 1.0 with spacing 0.3 adds
					// points at 0.3, 0.6 and 0.9, and the segment end itself is not added.
					var guideMiddleCnt = (int)(distance / guideMiddleDistance);
					var vec = (path[i + 1] - path[i]).normalized;
					list.AddRange(Enumerable.Range(1, guideMiddleCnt)
						.Select(x => path[i] + x * vec * guideMiddleDistance));
				}
			}
			// All points are flattened to a height of 0.1 so the guide lies just above the ground
			// plane.
			for (int i = 0; i < list.Count; i++)
				list[i] = new Vector3(list[i].x, 0.1f, list[i].z);

			return list;
		}

		public void SetColor(CollisionType type, Color colorToApplyBase, Color colorToApplayHead)
		{
			baseGuide.GetComponent<Renderer>().material.SetColor("_TintColor", colorToApplyBase);
			headGuide.GetComponentInChildren<Renderer>().material.SetColor("_TintColor", colorToApplayHead);
			// The line tint is a fixed white at about half opacity, whatever colors are passed in.
			lineRenderer.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(1, 1, 1, 128f / 255f));

			if (type == CollisionType.penetration)
				guideMidleGradient.SetKeys(colorKeysPenetration, alfaKeys);
			else if (type == CollisionType.reflection)
				guideMidleGradient.SetKeys(colorKeysReflection, alfaKeys);
		}

		public void SetScale(float scale)
		{
			// The scale is added to 1, so 0 keeps the base at its natural size and 0.5 makes it
			// 1.5 times larger.
			baseGuide.transform.localScale = Vector3.one + Vector3.one * scale;
		}

		void CreateGuideMidleObj()
		{
			shortPath.ForEachWithIndex((x, i) =>
				{
					// The last point is skipped because the head guide occupies it.
					if (shortPath.Count - 1 > i)
					{
						var obj = (GameObject)GameObject.Instantiate(guidePrefab, x, Quaternion.identity);
						obj.transform.SetParent(transform);
						obj.SetLayerRecursive(guideLayer);
						// The gradient position is (i+1)/Count. With 5 points, the four markers
						// take colors at 0.2, 0.4, 0.6 and 0.8.
						obj.GetComponent<Renderer>().materials[0].color = guideMidleGradient.Evaluate((float)(i + 1) / shortPath.Count);
						midles.Add(obj);
					}
				});
		}

		public void SetLayerGuideMidle(string layerName)
		{
			var layerNumber = LayerMask.NameToLayer(layerName);
			// NameToLayer returns -1 for an unknown name. In that case the previous layer is kept
			// and only a log line is written.
			if (layerNumber < 0 || layerNumber > 31)
			{
				Debug.Log("SetLayer Failure  layer = " + layerNumber  + ", layerName = " + layerName);
			}
			else
			{
				guideLayer = layerNumber;
			}
		}

		void InitGradient()
		{
			guideMidleGradient = new Gradient();

			// Both alpha keys are 0.5, so every marker is half transparent regardless of which
			// color ramp is chosen.
			alfaKeys = new GradientAlphaKey[2];
			alfaKeys[0].alpha = 0.5f;
			alfaKeys[0].time = 0.0f;
			alfaKeys[1].alpha = 0.5f;
			alfaKeys[1].time = 1.0f;

			colorKeysReflection = new GradientColorKey[2];
			colorKeysReflection[0].color = new Color32(255, 206, 72, 120);
			colorKeysReflection[0].time = 0.0f;
			colorKeysReflection[1].color = new Color32(255, 66, 48, 120);
			colorKeysReflection[1].time = 1.0f;

			colorKeysPenetration = new GradientColorKey[2];
			colorKeysPenetration[0].color = new Color32(0, 54, 255, 120);
			colorKeysPenetration[0].time = 0.0f;
			colorKeysPenetration[1].color = new Color32(0, 242, 255, 120);
			colorKeysPenetration[1].time = 1.0f;
		}
	}
}
