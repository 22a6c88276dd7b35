/*
 * Builds the POST that reports a purchase, holding the product code and the receipt. The
 * constructor stores both without checks, and the reply type is PaymentResponse.
 */
using System;
using App.Api.Base;

namespace App.Api.Payment
{
    public sealed class PaymentPostParam : ParamBase
    {

        public string product_code;
        public string receipt;

        public PaymentPostParam(string product_code, string receipt)
        {
            this.product_code = product_code;
            this.receipt = receipt;
        }

        public override string GetUrl()
        {
            return "/api/v1/payment.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(PaymentResponse);
        }
    }
}
