/*
 * Keeps only table elements near the visible scroll position active. Update adds up scroll
 * movement and recomputes once it reaches one row height, but only when FilterApplied is true.
 * Elements inside the window that pass their ScrollBarOptimizerElementController flag are
 * activated and all others deactivated. InitData runs once to cache the table, the scroll object,
 * the row height and the window size.
 */
using System.Linq;
using App.Common;
using UnityEngine;

namespace App.View.Control
{
	public class ScrollBarOptimizerController : MonoBehaviour
	{
		private const int MarginRowsTop = 3;
		private const int MarginRowsBottom = 4;
		private float localPositionY { get { return bodyScrollGO.transform.localPosition.y; } }
		[SerializeField] private int elementHeight;
		private UITable uiTable;
		private GameObject bodyScrollGO;
		private UIWidget bodyWidget;
		private float heightElement;
		private int windowSize;
		private float distanceMoved;
		private float previousPositionBodyScrollY;
		private bool isDataInit;
		[SerializeField]
		private bool autoLoadElements = true;
		
		public Transform[] Elements { get; set; }

		public bool FilterApplied { get; set; }

		void Update()
		{
			// Movement builds up in either direction, so the recompute runs about once per row
			// scrolled.
			if(localPositionY != previousPositionBodyScrollY)
			{
				distanceMoved += localPositionY - previousPositionBodyScrollY;
				previousPositionBodyScrollY = localPositionY;

				if(distanceMoved >= heightElement || distanceMoved <= -heightElement)
				{
					DisableNonVisibleElements();
				}
			}
		}

		public void OnEnable()
		{
			InitData();
		}

		public void InitData()
		{
			if (isDataInit)
			{
				return;
			}
			uiTable = this.GetChildComponent<UITable>(Controls.Table);
			bodyScrollGO = this.FindChildGO(Controls.Scroll);
			bodyWidget = GetComponent<UIWidget>();
			distanceMoved = 0;
			previousPositionBodyScrollY = 0;
			// For example, elementHeight 100 and padding.y 5 give 110 per row.
			heightElement = elementHeight + uiTable.padding.y  * 2;
			// Counts elements, not rows: height 500 gives ceil(500/110) = 5 rows, times 3 columns
			// = 15.
			windowSize = Mathf.CeilToInt(bodyWidget.height / heightElement) * uiTable.columns;
			FilterApplied = false;
			isDataInit = true;
		}

		internal void LoadElements()
		{
			// Takes a snapshot of the table's children; with autoLoadElements off, this must be
			// called before the first recompute, or Elements stays null.
			Elements = uiTable.GetChildList().ToArray();
		}

		void DisableNonVisibleElements()
		{
			if(!FilterApplied)
			{
				return;
			}
		    
		    InitData();

			if (autoLoadElements)
			{
				LoadElements();
			}
		    
		    distanceMoved = 0;
			
			// Example with y 330, row 110, 3 columns, window 15 and 60 elements: the first row is
			// 3, so first = clamp(9 - 9, 0, 45) = 0 and last = clamp(0 + 15 + 24, 15, 60) - 1 =
			// 38.
			int firstVisibleRow = Mathf.CeilToInt(localPositionY / heightElement);
			int firstVisibleElement = Mathf.Clamp(firstVisibleRow * uiTable.columns - MarginRowsTop * uiTable.columns, 0, Elements.Length - windowSize);
			int lastVisibleElement = Mathf.Clamp(firstVisibleElement + windowSize + MarginRowsBottom * uiTable.columns * 2, windowSize, Elements.Length) - 1;
			
			for (int i = 0; i < Elements.Length; i++)
			{
				ScrollBarOptimizerElementController element = Elements[i].GetComponent<ScrollBarOptimizerElementController>();
				// Elements without the component always pass; those with it pass only while
				// IsFilterd is true.
				bool elementFiltered = element == null || (element && element.IsFilterd);
				if(i >= firstVisibleElement && i <= lastVisibleElement && elementFiltered != false)
				{
					Elements[i].gameObject.SetActive(true);
				}
				else
				{
					Elements[i].gameObject.SetActive(false);
				}
			}
		}

		private enum Controls
		{
			[StringValue("Scroll")]
			Scroll,
			[StringValue("Scroll/Table")]
			Table
		}
	}
}
