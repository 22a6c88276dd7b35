/*
 * Tells the main scene which footer page to open and which popups to show on arrival. Each setting
 * is a plain value with a backing field and no checks, so defaults are the first FooterMenuPages
 * value and false.
 */
using App.Define;

namespace App.Scene.Argument
{
    /// <summary>
    /// メインシーン、の引数
    /// </summary>
    sealed class MainSceneArgument
    {
        private FooterMenuPages _selectedPage;

        private bool _showOshirasePopup;

        private bool _showContinousBonusPopup;

        private bool _showEventPagePopup;

        internal FooterMenuPages SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            set
            {
                _selectedPage = value;
            }
        }

        internal bool ShowOshirasePopup
        {
            get
            {
                return this._showOshirasePopup;
            }
            set
            {
                this._showOshirasePopup = value;
            }
        }

        internal bool ShowContinousBonusPopup
        {
            get
            {
                return this._showContinousBonusPopup;
            }
            set
            {
                this._showContinousBonusPopup = value;
            }
        }

        internal bool ShowEventPagePopup
        {
            get
            {
                return this._showEventPagePopup;
            }
            set
            {
                this._showEventPagePopup = value;
            }
        }

        /// <summary>
        /// An auto-property, unlike the other settings, which use explicit backing fields.
        /// </summary>
        internal bool joinMultiPlayRoom { get; set; }
    }
}
