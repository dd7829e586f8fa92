using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The Drive scene's settings screen for key remapping, the tutorial hand, the player marker's tag, the clutch
    /// lesson's zone and hint, and the Code 14 truck's trailer.
    /// </summary>
    static void BuildDriveParts(GameManager gm, List<GameObject> cars)
    {
        // The remap screen edits the live bindings, the ones RCC_InputManager reads.
        var remap = Make<CompleteRemapControls>();
        remap.rccInputActions = RCC_InputManager.Instance.GetInputActionsInstance().asset;
        Filler.Fill(remap);

        // The pointing hand of the first-time tutorial shows only while its sequence runs.
        Object.FindObjectOfType<TutorialHandController>(true).gameObject.SetActive(false);

        // The player's map marker, which the scenery's mesh monitors find by its tag.
        ((Transform)Field(gm, "playerMarker")).gameObject.tag = "playerMarker";

        // The clutch lesson: leaving its area (the trigger on CcManager) puts the car back; its "no lap" hint starts hidden.
        // The scene saves its one lap attempt per load armed (started, canAdd); leaving the area disarms it.
        var lesson = Object.FindObjectOfType<CcManager>(true);
        lesson.started = lesson.canAdd = true;
        lesson.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        ((GameObject)Field(lesson, "subText2")).SetActive(false);

        // The Code 14 truck's semi-trailer waits hidden until GameManager places it at the spot behind the truck.
        var trailer = new GameObject("Semi-Trailer") { tag = "trailer" };
        trailer.SetActive(false);
        trailer.AddComponent<Rigidbody>().mass = 8000;
        trailer.AddComponent<BoxCollider>().size = new Vector3(2.5f, 3.5f, 12f);
        trailer.AddComponent<RCC_TruckTrailer>();
        SetField(cars[10].GetComponent<forTheCar>(), "myTrailer", trailer);
        SetField(cars[10].GetComponent<forTheCar>(), "myTrailerSpot", Child(cars[10], "TrailerSpot", new Vector3(0, 0, -5f)));
    }
}
