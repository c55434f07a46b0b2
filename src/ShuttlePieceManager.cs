/*
 * Instance manager for shuttle piece controllers; it adds nothing to its base.
 */
using MimeRia.Engine;
using UnityEngine;

public class ShuttlePieceManager : InstanceManager<ControllerShuttlePiece,ShuttlePieceManager>
{
}
