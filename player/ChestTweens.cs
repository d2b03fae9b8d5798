// The magic hat popup's chest tweens, as the prefab's tween components hold them: made paused on each copy, played by id on closing.
using DG.Tweening;
using UnityEngine;

namespace Player
{
    public class ChestTweens : MonoBehaviour
    {
        public Transform chest;
        public Transform chestFront;
        public Transform chestBack;

        private void Awake()
        {
            Paused(chestFront.DOLocalRotate(Vector3.zero, 0.3f), "ChestFrontClose");
            Paused(chestBack.DOLocalRotate(Vector3.zero, 0.3f), "ChestBackClose");
            // The hide's end takes the popup away.
            Paused(chest.DOLocalMove(new Vector3(0, -6f, 0), 0.5f).SetDelay(0.3f), "ChestHide").OnComplete(GetComponent<CanvasAddMagicHat>().DestroyMe);
            Paused(chest.DOScale(0f, 0.5f).SetDelay(0.3f), "ChestHideScale");
        }

        /// <summary>Gives the tween its id and pauses it until DOTween.Play(id).</summary>
        private static Tween Paused(Tween tween, string id)
        {
            tween.id = id;
            tween.Rewind();
            return tween;
        }
    }
}
