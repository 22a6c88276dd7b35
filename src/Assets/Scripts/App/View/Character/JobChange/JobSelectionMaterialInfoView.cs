/*
 * Shows a material amount as text, and raises the texture and label depth to 10 only when the
 * material is enough; otherwise it leaves both depths unchanged.
 */
using UnityEngine;

namespace App.View.Character.JobChange
{
	/// <summary>
	/// 進化先のキャラで必要な素材情報
	/// </summary>
	internal sealed class JobSelectionMaterialInfoView : MonoBehaviour
	{
		private const int ActiveDepth = 10;
		
		private enum Controls
		{
			[StringValue("Amount")]
			AmountLabel,
		}

		public long Amount
		{
			set
			{
				this.GetChildComponent<UILabel>(Controls.AmountLabel).text = value.ToString();
			}
		}

		public void SetDepth(bool IsEnoughMaterial)
		{
			if(!IsEnoughMaterial) return;
			
			this.GetComponent<UITexture>().depth = 10;

			this.GetChildComponent<UILabel>(Controls.AmountLabel).depth = 10;
		}
	}
}
