/*
 * Base for items held in a player's slots. The amount cell starts at the item data's resource, and
 * a game-timer listener counts the cooldown down. Prepare sets up removal for when the amount runs
 * out. Apply marks the item active, restarts its cooldown and cancels other active items of the
 * same kind. Remove drops the listeners.
 */
using GameCore.Data;
using GameCore.Server.Game;
using UnityEngine;

namespace GameCore.Common.Game.Items
{
    public class BaseItem
    {
        public ItemData item;
        public PlayerObject carrier;

        public FloatCell amount;
        public float cooldown;
        FloatCell _cooldown;

        public BoolCell active = new BoolCell();

        protected ConnectionCollector connections = new ConnectionCollector();
        protected ConnectionCollector useConnections = new ConnectionCollector();
        
        public BaseItem(ItemData data)
        {
            item = data;
            amount = new FloatCell(item.resource);

            // cooldown has not been set yet at this point, so the countdown starts at its default
            // of 0.
            _cooldown = new FloatCell(cooldown);
            GameLogic.gameTimer.time.diff.Listen(val => _cooldown.value -= val, Priority.Normal).AddTo(connections);
        }

        public virtual ICell<float> resource
        {
            get
            {
                // Fraction of the starting resource that is left: 3 of 4 gives 0.75.
                return amount.Select(val => val / item.resource);
            }
        }

        public virtual ICell<float> GetCooldown
        {
            get
            {
                return _cooldown.Select(val => val / cooldown);
            }
        }

        void CheckResource(float value)
        {
            if(value <= 0f)
            {
                ItemProcessor.RemoveItem(carrier, this);
            }
        }

        public void Prepare()
        {
            // Needs carrier to be set first, as ItemProcessor.AddItem does, because removal uses
            // it.
            amount.ListenUpdates(CheckResource, Priority.Normal).AddTo(connections);
            AddItem();
        }

        public void Remove()
        {
            connections.Dispose();
            RemoveItem();
        }

        public virtual void Trigger()
        {
            Apply();
        }

        public void Apply()
        {
            if (active.value)
            {
                return;
            }
            ApplyInner();
        }

        protected virtual void ApplyInner()
        {
            active.value = true;
            _cooldown.value = cooldown;
            ItemProcessor.StopUsingOtherSameItems(carrier, this);
        }

        public virtual void Cancel()
        {
            active.value = false;
            useConnections.Dispose();
        }

        public virtual bool AnalizeAbility()
        {
            return true;
        }
        
        protected virtual void AddItem()
        {
        }

        protected virtual void RemoveItem()
        {
        }

        protected virtual bool CheckUsable()
        {
            // The countdown keeps falling past zero, so any value at or below 0 means the item is
            // ready.
            return _cooldown.value <= 0f;
        }
    }
}
