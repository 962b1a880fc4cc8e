// Stand-in for ExpectedConditions of the DotNetSeleniumExtras.WaitHelpers package, which NuGet
// does not serve here. Only the member that the program calls, written from its caller.
using System;
using OpenQA.Selenium;

namespace SeleniumExtras.WaitHelpers
{
    public static class ExpectedConditions
    {
        /// <summary>
        /// For WebDriverWait.Until: the element once it is in the page and displayed, null until
        /// then.
        /// </summary>
        public static Func<IWebDriver, IWebElement> ElementIsVisible(By locator)
        {
            return driver =>
            {
                try
                {
                    IWebElement element = driver.FindElement(locator);
                    return element.Displayed ? element : null;
                }
                catch (NoSuchElementException)
                {
                    return null;
                }
                catch (StaleElementReferenceException)
                {
                    return null;
                }
            };
        }
    }
}
