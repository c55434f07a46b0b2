/*
 * Engine controller subtype that adds nothing to ControllerEngine.
 */
using MimeRia.Engine;

public class UpgradeEngineController : ControllerEngine
{
}
