/*
 * Maps the three product kinds to the fixed codes 0, 1 and 2. It answers two questions about a
 * code: whether it is commercial and whether it may use the data suite.
 */
namespace Daltemex.Common
{
    public static class MoxieProductType
    {
        private const int EnterpriseProductTypeIndicator            = 0;
        private const int CommercialWithDataSuiteProductTypeIndicator = 1;
        private const int CommercialNoDataSuiteProductTypeIndicator = 2;

        public static int Enterprise
        {
            get { return EnterpriseProductTypeIndicator; }
        }

        public static int CommercialWithDataSuite
        {
            get { return CommercialWithDataSuiteProductTypeIndicator; }
        }

        public static int CommercialNoDataSuite
        {
            get { return CommercialNoDataSuiteProductTypeIndicator; }
        }

        /// <summary>
        /// True only for 1 and 2, so 0 (Enterprise) and any unknown code such as 7 give false.
        /// </summary>
        public static bool IsCommercial(int productType)
        {
            return (productType == CommercialWithDataSuiteProductTypeIndicator ||
                    productType == CommercialNoDataSuiteProductTypeIndicator);
        }

        /// <summary>
        /// True only for 0 and 1. Code 2 is commercial but gets false here, and unknown codes also
        /// give false.
        /// </summary>
        public static bool CanAccessDataSuite(int productType)
        {
            return (productType == CommercialWithDataSuiteProductTypeIndicator ||
                    productType == EnterpriseProductTypeIndicator);
        }
    }
}
