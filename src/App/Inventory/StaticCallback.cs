/*
 * Applies inventory dialog choices to the saved slot states through FarmUtils.SetSlotFarm, passing
 * both the new farm and the farm it replaces.
 */
using System.Linq;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App.Inventory
{
    public class StaticCallback : InventoryDialog.ICallback
    {
        public void SetFarmToSlot(FarmSlot slot, InventoryFarm farm)
        {
            FarmSlotState slotState = BitcoinStaticContainer.BitcoinDataHelper.GetSlotState(slot);
            FarmUtils.SetSlotFarm(slotState, farm, InventoryUtils.GetFarm(slotState.FarmId));
        }
        
        public void OnSellFarm(InventoryFarm farm)
        {
            // Only the first slot that holds the sold farm is emptied. A farm that is not in a
            // slot changes nothing.
            FarmSlotState slotState = BitcoinStaticContainer.BitcoinDataHelper.GetSlotStates().FirstOrDefault(state => state.FarmId == farm.Id);
            if (slotState != null)
            {
                FarmUtils.SetSlotFarm(slotState, null, farm);
            }
        }
    }
}
