/// <summary>
/// Names 20 colour constants with the default int values 0 to 19 in declaration order, so an unset
/// COLOR field reads as JAUNE_CITRON.
/// </summary>
public enum COLOR
{
    JAUNE_CITRON,
    JAUNE_MIEL,
    JAUNE_CACA,
    JAUNE_FONCE,
    ROUGE_ORANGE_VIF,
    ROUGE_SANG,
    ROUGE_TERRE,
    ROUGE_FONCE,
    ROUGE_FLUO,
    VERT_FLUO,
    VERT_VEGETAL,
    GRIS_SOURIS,
    GRIS_INTERMEDIAIRE,
    ANTHRACITE,
    BLUE_SAFE,
    SULFURE,
    RED,
    BLUE,
    NICEACTION,
    LESSACTION
}
