/*
 * Merchant NPC configuration built on NPCConfig. The constructor sets the type to Merchant, the
 * item count range to 1..1 and the relative level range to 0..0. The traits are tagged as XML
 * attributes, and static StaticString keys name the dialog lines for the purchase and sale
 * exchanges.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;

public class NPCMerchantConfig : NPCConfig
{
    public NPCMerchantConfig()
    {
        this.ItemsCountMin = 1;
        this.ItemsCountMax = 1;
        this.ItemsRelativeLevelMin = 0;
        this.ItemsRelativeLevelMax = 0;

        // Type
        this.NPCType = NPCTypeEnum.Merchant;
    }

    // NPC Dialogs Key
    public static StaticString NPCDialog_Merchant_PurchaseIntroduction = "PurchaseIntroduction";
    /// <summary>
    /// Purchase keys run from item selection through a not-enough-dust refusal to completion.
    /// </summary>
    public static StaticString NPCDialog_Merchant_PurchaseItemSelected = "PurchaseItemSelected";
    public static StaticString NPCDialog_Merchant_PurchaseNotEnoughDust = "PurchaseNotEnoughDust";
    public static StaticString NPCDialog_Merchant_PurchaseDone = "PurchaseDone";

    /// <summary>
    /// Sale keys: unlike purchase, there is no key for a lack of funds.
    /// </summary>
    public static StaticString NPCDialog_Merchant_SaleIntroduction = "SaleIntroduction";
    public static StaticString NPCDialog_Merchant_SaleItemSelected = "SaleItemSelected";
    public static StaticString NPCDialog_Merchant_SaleDone = "SaleDone";

    //
    // Traits
    //

    [XmlAttribute("ItemsCountMin")]
    public int ItemsCountMin { get; private set; }

    [XmlAttribute("ItemsCountMax")]
    public int ItemsCountMax { get; private set; }

    [XmlAttribute("ItemsRelativeLevelMin")]
    public int ItemsRelativeLevelMin { get; private set; }

    [XmlAttribute("ItemsRelativeLevelMax")]
    public int ItemsRelativeLevelMax { get; private set; }

    //
    // NPCDialog
    //
    [XmlArray("IntroDialogs")]
    [XmlArrayItem(ElementName = "Dialog", Type = typeof(DialogConfig))]
    public DialogConfig[] IntroDialogs { get; set; }
}
