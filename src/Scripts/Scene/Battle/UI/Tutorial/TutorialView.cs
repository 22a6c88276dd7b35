/*
 * Toggles the tutorial dialog and switches between title mode, with the label shown and the table
 * hidden, and table mode, which is the reverse.
 */
using UnityEngine;

namespace App.Scene.Battle.UI.Tutorial
{
	public class TutorialView : MonoBehaviour
	{
		[SerializeField]
		private GameObject dialog;
		[SerializeField]
		private GameObject dragonSlingerLabel;
		[SerializeField]
		private GameObject table;

		public void Show(bool status)
		{
			dialog.SetActive(status);
		}

		public void ShowTitle()
		{
			table.SetActive(false);
			dragonSlingerLabel.SetActive(true);
		}

		public void ShowTable()
		{
			table.SetActive(true);
			dragonSlingerLabel.SetActive(false);
		}
	}
}
