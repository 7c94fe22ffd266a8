/*
 * Moves toward the target of the first controller notification whose delay has run out and whose
 * time is still positive; if none qualifies, there is no target and Check fails.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Controller.AI.Actions.Common {
/// <summary>
/// Бежит по запросам ИИ о помощи
/// </summary>
public class AI_CheckNotification : AI_Move {
    protected override IMapObject GetTarget() {
        MinimapNotification notification = controller.notifications.FirstMatch(CheckNotification);
        return notification == null ? null : notification.target;
    }

    private bool CheckNotification(MinimapNotification notif) {
        return notif.delay <= 0 && notif.time > 0;
    }
}
}
