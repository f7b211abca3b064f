/*
 * Plain holders: an array of chest purchases, each a product and integer cost.
 */
namespace SiegeCastles {
    public class ChestPurchasesWrapper{

        public ChestPurchase[] Purchases;

    }

    public class ChestPurchase{

        public ChestProduct Product;
        public int Cost;

    }
}
