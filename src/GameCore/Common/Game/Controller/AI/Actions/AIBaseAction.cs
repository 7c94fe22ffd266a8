using System;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Controller.AI.Actions {
/// <summary>
/// Базовый AI behavior
/// </summary>
public class AIBaseAction {
    /// <summary>
    /// Приоритет поведения
    /// </summary>
    public int priority;

    /// <summary>
    /// Разброс расчета приоритетов
    /// </summary>
    public int priorityDispersion;

    /// <summary>
    /// Способность поведения быть прерванным
    /// </summary>
    public int breakability;

    /// <summary>
    /// Вызываемое действие
    /// </summary>
    public string Action;

    /// <summary>
    /// Выбранная цель притвяжения
    /// </summary>
    public string Target;

    /// <summary>
    /// Состояние в котором активируется поведение
    /// </summary>
    public PlayerState State;

    /// <summary>
    /// Цель завершена
    /// </summary>
    public virtual bool finished => false;

    /// <summary>
    /// Полученный приоритет
    /// </summary>
    public int resultPriority;

    /// <summary>
    /// AI контроллер персонажа
    /// </summary>
    public AIController controller;

    /// <summary>
    /// Сборщик связей для сброса
    /// </summary>
    protected ConnectionCollector tails = new ConnectionCollector();

    /// <summary>
    /// Персонаж приписанный к контроллеру
    /// </summary>
    public PlayerObject player => controller.character.playerObject;

    /// <summary>
    /// Двигается ли персонаж в данный момент
    /// </summary>
    protected bool isMoving => controller.followingPath;

    /// <summary>
    /// Дистанция видимости персонажа
    /// </summary>
    protected float visionDistance => player.data.visionDistance;

    /// <summary>
    /// Инциализация поведения
    /// </summary>
    /// <param name="controller">Контроллер привязанный к поведению</param>
    public virtual void Init(AIController controller) {
        // Every member that reads player or controller state goes through this field, so Init must
        // run before Check, Prepare or Process.
        this.controller = controller;
    }

    /// <summary>
    /// Проверка на возможность выполнения действия
    /// </summary>
    /// <returns>true - можно выполнить</returns>
    public virtual bool Check() {
        // The base behaviour is always ready; subclasses narrow this by what they find on the map.
        return true;
    }

    /// <summary>
    /// Подготовка к выполнению действия
    /// </summary>
    public virtual void Prepare() {
    }

    /// <summary>
    /// Выполнение действия
    /// </summary>
    public virtual void Process() {
    }

    /// <summary>
    /// Отмена действия
    /// </summary>
    public void Cancel() {
        // Releases every connection gathered in tails; subclasses that subscribe through tails
        // rely on Cancel to drop them when the behaviour is interrupted.
        tails.Dispose();
    }

    #region Checks

    /// <summary>
    /// Последняя известная позиция
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <param name="lastSeen">Учитывать последние увиденные позиции</param>
    /// <param name="lastSeenActuality">Актуальность вычисления</param>
    protected Point GetPosition(IMapObject target, bool lastSeen, float lastSeenActuality = -1) {
        // Only players are looked up in memory, and only when lastSeen is set; a negative
        // lastSeenActuality is passed on unchanged, and every other object reports its live
        // position.
        return target is PlayerObject && lastSeen
            ? controller.memory.GetLastSeenPosition((PlayerObject)target, lastSeenActuality)
            : target.GetPosition();
    }

    /// <summary>
    /// Проверка на то что объект найден в памяти
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <returns>true - найден</returns>
    protected bool IsFound(IMapObject target) {
        // Found, complete and safe are answered from the controller's memory, not from the live
        // map, so they can lag behind the real state.
        return controller.memory.IsFound(target);
    }

    /// <summary>
    /// Проверка на то что объект видно
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <returns>true - видно</returns>
    protected bool IsSeen(IMapObject target) {
        // Unlike the memory checks, visibility is asked of the character itself each call.
        return player.GetVisible(target);
    }

    /// <summary>
    /// Проверка на то что объект выполнен
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <returns>true - выполнено</returns>
    protected bool IsComplete(IMapObject target) {
        return controller.memory.IsComplete(target);
    }

    /// <summary>
    /// Проверка находится ли объект в безопасной зоне
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <returns>true - находится</returns>
    protected bool IsSafe(IMapObject target) {
        return controller.memory.IsSafe(target);
    }

    #endregion

    #region Actions

    /// <summary>
    /// Проверяет есть ли предмет у персонажа
    /// </summary>
    /// <typeparam name="T">Класс предмета</typeparam>
    /// <returns>true - есть такой предмет</returns>
    protected bool HasItem<T>() where T : BaseItem {
        // True when the character holds at least one item of type T.
        return GetItem<T>() != null;
    }

    /// <summary>
    /// Получение предмета персонажа
    /// </summary>
    /// <typeparam name="T">Класс предмета</typeparam>
    protected BaseItem GetItem<T>() where T : BaseItem {
        return player.GetItem<T>();
    }

    /// <summary>
    /// Пытается применить умение к цели
    /// </summary>
    /// <param name="target">Целевой объект</param>
    /// <typeparam name="T">Класс умения</typeparam>
    protected T NextAbility<T>(IMapObject target) where T : BaseAbility {
        // A null target or a missing ability yields null without sending any input, so callers
        // treat null as "cannot act".
        if (target == null) return null;
        var ability = player.GetAbility<T>();
        if (ability == null) return null;
        // Input is issued on every successful call, so each call may queue another use of the
        // ability.
        controller.Input(ability, target);
        return ability;
    }

    /// <summary>
    /// Пытается использовать предмет персонажу
    /// </summary>
    /// <typeparam name="T">Класс предмета</typeparam>
    protected bool UseItem<T>() where T : BaseItem {
        return UseItem(GetItem<T>());
    }

    /// <summary>
    /// Пытается использовать предмет персонажу
    /// </summary>
    /// <param name="item">Экземпляр предмета</param>
    protected bool UseItem(BaseItem item) {
        // Returns false for a missing item; true only means Apply was called, not that it had an
        // effect.
        if (item == null) return false;
        item.Apply();
        return true;
    }

    #endregion
}
}
