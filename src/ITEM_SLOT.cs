/// <summary>
/// Lists nine slot constants valued 0 to 8, with NONE as the default and ANY as 1.
/// </summary>
public enum ITEM_SLOT {
    NONE,
    ANY,
    IVA_MODULE,
    IVA_MAIN,
    IVA_CONSO,
    EVA_MODULE,
    EVA_MAIN,
    EVA_CONSO,
    SPECIFIC
}
