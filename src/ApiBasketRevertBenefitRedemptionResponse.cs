/*
 * Reply to reverting a pending basket redemption; adds nothing to DefaultResponse.
 */
namespace Resto.Front.Api.DalneNix
{
    public class ApiBasketRevertBenefitRedemptionResponse : DefaultResponse<string>
    {
    }
}
