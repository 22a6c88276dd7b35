/*
 * Fades a unit's UI widget and every skinned mesh material from one alpha to another over a set
 * time, and can deactivate the object when the fade ends. Fade caches the child components and
 * starts an iTween value tween. iTween then calls OnUpdateFade with each interpolated alpha and
 * OnCompleteFade at the end, and both callbacks rely on the fields Fade set.
 */
using UnityEngine;
using System.Collections;
using App.Scene.Battle.UI;

namespace App.Scene.Battle.Unit
{
    public class FadeUnit : MonoBehaviour
    {
        private float time;
        private float fromAlpha;
        private float toAlpha;
        private bool disable = false;
        private SkinnedMeshRenderer[] skinMeshes;
        private UnitGraphicController unitGraphicController;

        public void Fade(float time, float fromAlpha = 1, float toAlpha = 0, bool disable = false)
        {
            this.time = time;
            this.fromAlpha = fromAlpha;
            this.toAlpha = toAlpha;
            this.disable = disable;
            // Looked up again on every Fade call, so children added since the last fade are
            // included.
            unitGraphicController = transform.GetComponentInChildren<UnitGraphicController>();
            skinMeshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            FadeTarget();
        }

        private void FadeTarget()
        {
            Hashtable ht = new Hashtable();
            ht.Add("time", time);
            ht.Add("from", fromAlpha);
            ht.Add("to", toAlpha);
            // iTween calls these methods by name on this object, so renaming either method breaks
            // the fade without a compile error.
            ht.Add("onupdate", "OnUpdateFade");
            ht.Add("oncomplete", "OnCompleteFade");
            iTween.ValueTo(gameObject, ht);
        }

        void OnUpdateFade(float value){
            unitGraphicController.baseUIController.GetComponent<UIWidget>().alpha = value;
            // Only the alpha changes; the RGB of each material is carried over from its current
            // colour.
            skinMeshes.ForEach(skin=>
                skin.materials.ForEach(x => 
                    x.color = new Color(x.color.r, x.color.g, x.color.b, value)));
        }

        void OnCompleteFade(){
            // When disable is false the object stays active at the final alpha.
            if(disable){
                this.gameObject.SetActive (false);
            }
        }
    }
}
