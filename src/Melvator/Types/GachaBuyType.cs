/*
 * Gacha purchase methods: free, cash, ticket, and many at once for cash.
 */
namespace Melvator.Types {
	public enum GachaBuyType {
		Free = 0,
		Cash = 1,
		Ticket = 2,
		CashMany = 3,
	}
}
