/*
 * Continue popup that only adds three banner object references.
 */
using UnityEngine;

using UnityEngine.UI;



using DG.Tweening;








public class CanvasGameOverContinueFTF : CanvasGameOverContinue
{
    public GameObject bannerBgr;
    public GameObject bannerSlide1;
    public GameObject bannerSlide2;


}
