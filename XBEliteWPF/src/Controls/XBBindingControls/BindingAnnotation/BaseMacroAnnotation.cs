using System;
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Controls.XBBindingControls.BindingAnnotation
{
    /// <summary>
    /// Объект макроса в меню Комбо
    /// </summary>
    public abstract class BaseMacroAnnotation : IEquatable<BaseMacroAnnotation>
    {
        /// <summary>
        /// Является ли скан код вибрацией
        /// </summary>
        public bool IsRumbleAnnotation => this is MacroRumbleAnnotation;

        /// <summary>
        /// Является ли скан код паузой
        /// </summary>
        public bool IsPauseAnnotation => this is MacroPauseAnnotation;

        /// <summary>
        /// Является ли скан код break
        /// </summary>
        public bool IsBreakAnnotation => this is MacroBreakAnnotation; 

        /// <summary>
        /// Явлеятся ли скан код клавишей
        /// </summary>
        public bool IsKeyAnnotation => this is MacroKeyAnnotation;

        /// <summary>
        /// Является ли скан код кнопкой геймпада
        /// </summary>
        public bool IsGamepadAnnotation => this is MacroGamepadAnnotation;

        /// <summary>
        /// Является ли скан код разделителем аннотаций
        /// </summary>
        public bool IsSeparatorAnnotation => this is MacroSeparatorAnnotation;

        /// <summary>
        /// Является ли скан код знаком плюса
        /// </summary>
        public bool IsPlusAnnotation => this is MacroPlusAnnotation;

        /// <summary>
        /// Является ли скан код открывающей скобкой
        /// </summary>
        public bool IsParenthesesOpenAnnotation => this is MacroParenthesesOpenAnnotation;

        /// <summary>
        /// Является ли скан код закрывающей скобкой
        /// </summary>
        public bool IsParenthesesCloseAnnotation => this is MacroParenthesesCloseAnnotation;

        /// <summary>
        /// Является ли скан код кнопкой повторения
        /// </summary>
        public bool IsRepeatAnnotation => this is MacroRepeatAnnotation;

        /// <summary>
        /// Иконка аннотации
        /// </summary>
        public Drawing Icon => GetIconUri();

        /// <summary>
        /// Символы аннотации
        /// </summary>
        public string Description => GetDescription();

        /// <summary>
        /// Получить иконку аннотации
        /// </summary>
        /// <returns>Иконка</returns>
        protected abstract Drawing GetIconUri();

        /// <summary>
        /// Получить символы аннотации
        /// </summary>
        /// <returns>Символы</returns>
        protected abstract string GetDescription();

        /// <summary>
        /// Объекты аннотаций равны в случае линковки одинаковых сканкодов вместе.
        /// Для нажатия ctrl+alt+del, должны быть вставлены 3 разные аннотации ALEFT_CONTROL, ALEFT_ALT и DELETE.
        /// Эта функция говорит aнализатору нажатия, что нужно следить за нажатиями этих аннотаций независимо.
        /// </summary>
        public virtual bool Equals(BaseMacroAnnotation macroAnnotation) => GetType() == macroAnnotation.GetType();
    }
}
