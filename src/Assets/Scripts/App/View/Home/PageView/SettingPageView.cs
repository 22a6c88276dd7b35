/*
 * A home page view that uses only the fade show and hide behaviour it inherits.
 */
namespace App.View.Home.PageView
{
    using Api.DomainModelDecorator;
    using Common;
    using Manager;
    using Scene.Common;
    using UnityEngine;

    internal sealed class SettingPageView : PageViewBase {}
}
