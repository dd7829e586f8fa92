/*
 * Holds one vehicle's settings and, whenever that vehicle is enabled, pushes them into the scene's
 * LevelChanger and its UI labels. If no LevelChanger is assigned in the Inspector, one is searched
 * for, and nothing is written if none exists. The vehicle keeps both a K53 and a Namibian licence
 * code, and LevelChanger.isNamibia decides which one is shown, which one sets Code 14, and which
 * one GetLicenseClassID maps to a class number. The helper EnumExtensions.GetDescription turns an
 * enum value into its DescriptionAttribute text for the licence label.
 */
using UnityEngine;
using System;
using System.Reflection;          // Required for FieldInfo
using System.ComponentModel;      // Required for DescriptionAttribute

// Helper class to get description from Enum
public static class EnumExtensions
{
    /// <summary>
    /// Looks up the enum member's field by the value's name. A value that matches no single
    /// declared member, such as a combined flags value or an undeclared number, finds no field and
    /// returns its ToString text.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        FieldInfo fi = value.GetType().GetField(value.ToString());
        if (fi == null) return value.ToString(); // Should not happen if enum is valid

        // A member without a DescriptionAttribute returns its plain declared name.
        DescriptionAttribute attribute = Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute;
        if (attribute != null)
            return attribute.Description;

        return value.ToString();
    }
}


public class nameScript : MonoBehaviour
{
    [Tooltip("Assign the LevelChanger object from your scene here.")]
    [SerializeField] private LevelChanger levelChanger;
    public bool hasTrailer;
    [Tooltip("Is this a large/huge vehicle?")]
    public bool isHuge;

    [Tooltip("Select the K53 (South African) licence code required for this vehicle.")]
    public K53LicenceCode licenceCode;
    [Tooltip("Select the Namibian licence code required for this vehicle.")]
    public NamibiaLicenceCode namibiaLicenceCode; // Field for Namibian licence

    [Tooltip("Price in points if this is a premium vehicle.")]
    public int myPrice = 1000;
    [Tooltip("Number of gears for this vehicle.")]
    public int numGears = 5;
    [Tooltip("Pre-formatted string for max speed display. E.g., 'Max Speed: 200 km/h'")]
    [SerializeField] private string myspeed = "Max Speed: N/A";
    [Tooltip("Pre-formatted string for gears display (can be overridden by LevelChanger). E.g., 'Gears: 5 Manual'")]
    [SerializeField] private string mygears = "Gears: N/A";
    [Tooltip("Pre-formatted string for weight display. E.g., 'Weight: 1500 kg'")]
    [SerializeField] private string myweight = "Weight: N/A";
    [Tooltip("Is this a premium vehicle that requires subscription or point purchase?")]
    public bool premium = true;

    // Method to get numerical type ID from Enum
    public int GetLicenseClassID()
    {
        // The Namibian code is used only when a LevelChanger is set and reports isNamibia. With no
        // LevelChanger, the K53 code decides, even before OnEnable has had a chance to find one.
        if (levelChanger != null && levelChanger.isNamibia)
        {
            // Classes run from 1 to 3. For example, Namibian B gives 1, C1 and C both give 2, and
            // CE gives 3.
            switch (namibiaLicenceCode)
            {
                case NamibiaLicenceCode.B: return 1;    // Normal Car
                case NamibiaLicenceCode.C1: return 2;   // Truck 3850-16000kg (Standard Truck)
                case NamibiaLicenceCode.C: return 2;   // Truck >16000kg (Standard Truck)
                case NamibiaLicenceCode.CE: return 3;
                default:
                    // Any Namibian code not listed is treated as class 1.
                    return 1;
            }
        }
        else
        {
            // EB gives 1 and EC1 gives 2, so those E codes share the class of their base code. EC
            // is the only K53 code that maps to 3.
            switch (licenceCode)
            {
                case K53LicenceCode.B: return 1;
                case K53LicenceCode.EB: return 1;
                case K53LicenceCode.C1: return 2;
                case K53LicenceCode.EC1: return 2;
                case K53LicenceCode.C: return 2;
                case K53LicenceCode.EC: return 3;
                default:
                    // Any K53 code not listed is treated as class 1.
                    return 1;
            }
        }


    }
    void OnEnable()
    {
        // --- Ensure levelChanger reference is valid ---
        if (levelChanger == null)
        {
            // FindObjectOfType searches the loaded scene for an active LevelChanger and returns
            // the first it finds, or null.
            levelChanger = FindObjectOfType<LevelChanger>();
            if (levelChanger == null)
            {
                Debug.LogError("LevelChanger instance not found by nameScript on " + gameObject.name + ". Vehicle UI will not update correctly.", this);
                // Returning here leaves every LevelChanger field and label untouched for this
                // vehicle.
                return; // Stop here if we can't find it
            }
            // Warning if we HAD to find it
            Debug.LogWarning("LevelChanger was not assigned in Inspector for nameScript on " + gameObject.name + ". Found dynamically (less efficient). Please assign it in the Inspector.", this);
        }
        // --- End of null check/dynamic assignment ---

        levelChanger.isHuge = isHuge;
        // These values are overwritten each time a vehicle is enabled, so LevelChanger holds those
        // of the most recently enabled vehicle.
        levelChanger.hasTrailer = hasTrailer;

        if (levelChanger.vehicleName != null)
        {
            levelChanger.vehicleName.text = this.gameObject.name;
        }

        if (premium)
        {
            levelChanger.price = myPrice;
            if (levelChanger.priceText != null) levelChanger.priceText.text = myPrice.ToString();
        }
        else
        {
            // A non-premium vehicle sets price to 0 but does not touch priceText.
            levelChanger.price = 0;
        }

        levelChanger.numGears = numGears;
        // The label is built from numGears, so 6 becomes "Gears: 6".
        if (levelChanger.GearsN != null) levelChanger.GearsN.text = "Gears: " + numGears.ToString();

        // The speed and weight labels take the pre-formatted Inspector strings exactly as entered.
        if (levelChanger.SpeedMx != null) levelChanger.SpeedMx.text = myspeed;
        if (levelChanger.Weight != null) levelChanger.Weight.text = myweight;

        // Display the RELEVANT licence code
        if (levelChanger.LicenceCodeText != null)
        {
            // The label follows the active system. For example, under K53 it shows "Licence: "
            // plus the K53 code's description or member name.
            if (levelChanger.isNamibia)
            {
                levelChanger.LicenceCodeText.text = "Licence: " + namibiaLicenceCode.GetDescription();
            }
            else
            {
                levelChanger.LicenceCodeText.text = "Licence: " + licenceCode.GetDescription();
            }
        }

        // Update code14 based on the CORRECT active licence system
        if (levelChanger.isNamibia)
        {
            // For Namibia, Code 14 is CE (Truck with Trailer)
            if (namibiaLicenceCode == NamibiaLicenceCode.CE)
            {
                // Only Namibian CE passes true. Every other Namibian code calls with false rather
                // than skipping the call.
                levelChanger.SetIsCode14Enabled(true);
            }
            else
            {
                levelChanger.SetIsCode14Enabled(false);
            }
        }
        else // This is the South African path
        {
            // For South Africa, K53 Code 14 is EC (Articulated)
            if (licenceCode == K53LicenceCode.EC)
            {
                // Only K53 EC passes true. Every other K53 code calls with false rather than
                // skipping the call.
                levelChanger.SetIsCode14Enabled(true);
            }
            else
            {
                levelChanger.SetIsCode14Enabled(false);
            }
        }
    }
}
