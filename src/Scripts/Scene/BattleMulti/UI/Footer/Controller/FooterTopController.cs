/*
 * Gives the footer access to its skills panel and camera buttons, which are looked up among its
 * children on first use and cached once found. Show passes visibility to the skills panel and, if
 * it is present, to the camera move button; it does not show or hide the zoom button.
 */
namespace App.Scene.Battle.UI.Footer
{
    public class FooterTopController : UnityEngine.MonoBehaviour
    {
		private SkillsController _skillsController;
        public SkillsController SkillsController
        {
            get
            {
                // GetComponentInChildren skips inactive objects by default, so a lookup that finds
                // nothing returns null and is tried again on the next access.
                if (_skillsController == null)
                {
                    _skillsController = GetComponentInChildren<SkillsController> ();
                }
                return _skillsController;
            }
        }

		private CameraMoveButton _cameraMoveButton;

        public CameraMoveButton CameraMoveButton
        {
            get
            {
                if (_cameraMoveButton == null)
                {
                    _cameraMoveButton = GetComponentInChildren<CameraMoveButton> ();
                }
				return _cameraMoveButton;
            }
        }

        private CameraZoomButton _cameraZoomButton;

        public CameraZoomButton CameraZoomButton
        {
            get
            {
                if (_cameraZoomButton == null)
                {
                    _cameraZoomButton = GetComponentInChildren<CameraZoomButton>();
                }
                return _cameraZoomButton;
            }
        }

		public void Show (bool isShow)
		{
			this.SkillsController.Show (isShow);
			if (this.CameraMoveButton != null) {
				this.CameraMoveButton.Show (isShow);
			}
		}
    }
}
