// Stand-in for the car controller asset's dashboard display (RCC_UIDashboardDisplay): shows the active player vehicle's
// speed, engine rpm and gear in its labels and lights its indicator and headlight icons, each frame. No needles.
using UnityEngine;
using UnityEngine.UI;

public class RCC_UIDashboardDisplay : MonoBehaviour
{
    public Text RPMLabel, KMHLabel, GearLabel;
    public Image leftIndicator, rightIndicator, Headlights;

    void Update()
    {
        var car = RCC_SceneManager.Instance.activePlayerVehicle;
        if (!car) return;
        if (RPMLabel) RPMLabel.text = car.engineRPM.ToString("0");
        if (KMHLabel) KMHLabel.text = car.speed.ToString("0");
        if (GearLabel) GearLabel.text = car.NGear || car.direction == 0 ? "N" : car.direction < 0 ? "R" : (car.currentGear + 1).ToString();
        var on = car.indicatorsOn;
        if (leftIndicator) leftIndicator.enabled = on is RCC_CarControllerV3.IndicatorsOn.Left or RCC_CarControllerV3.IndicatorsOn.All;
        if (rightIndicator) rightIndicator.enabled = on is RCC_CarControllerV3.IndicatorsOn.Right or RCC_CarControllerV3.IndicatorsOn.All;
        if (Headlights) Headlights.enabled = car.lowBeamHeadLightsOn || car.highBeamHeadLightsOn;
    }
}
