/*
 * Data models for container layouts. A collection holds containers, and each container is a list
 * of items: stack panels, primary content, text values or icons. Every item reports through
 * HasValue whether it has something to show. Stack panels and primary content nest other items, so
 * their HasValue depends on their children. The helper classes mirror values, icons, stack panels
 * and content, holding raw value lists and a MaxValueCount of how many values they carry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using FasdDesktopUi.Basics.Enums;

namespace FasdDesktopUi.Basics.Models
{
    public class cContainerCollectionData : List<cContainerData>
    {
        public int ColumnSpan { get; set; }
    }

    /// <summary>
    /// A container is a list of items plus flags for the actions it allows.
    /// </summary>
    public class cContainerData : List<IContainerData>
    {
        public string ContainerName { get; set; }
        public bool IsMaximizable { get; set; }
        public bool IsAddable { get; set; }
        public bool IsDeletable { get; set; }
    }

    public class cContainerStackPanel : IContainerData
    {
        public Orientation Orientation { get; set; }
        public List<IContainerData> StackPanelData { get; set; }
        /// <summary>
        /// A null list counts as no value. A panel holding an empty value and a named icon has a
        /// value, because one child does.
        /// </summary>
        public bool HasValue => StackPanelData?.Exists(data => data.HasValue) ?? false;
    }

    public class cContainerPrimaryContent : IContainerData
    {
        public IContainerData Value { get; set; }
        /// <summary>
        /// Value must be set before HasValue is read; a null Value throws a NullReferenceException.
        /// </summary>
        public bool HasValue => Value.HasValue;
    }

    public class cContainerValue : IContainerData
    {
        public string DisplayValue { get; set; }
        public string Description { get; set; }
        public string MaximizeValue { get; set; }
        public double FontSize { get; set; } = 16;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public bool IsEditOnly { get; set; }
        public cEditableValueInformationBase EditableValueInformation { get; set; }
        /// <summary>
        /// Whitespace-only text counts as empty, so "  " gives false; MaximizeValue and the editing
        /// information are not considered.
        /// </summary>
        public bool HasValue => !string.IsNullOrWhiteSpace(DisplayValue);
    }

    public class cContainerIcon : IContainerData
    {
        public string IconName { get; set; }
        public enumIconType IconType { get; set; }
        public enumHighlightColor HighlightColor { get; set; }
        public string ToolTipText { get; set; }

        public cContainerIcon() { }

        /// <summary>
        /// Stores the icon by its enum name with type intern. The material constructor does the
        /// same with type material, and the parameterless one leaves IconName empty, so HasValue is
        /// false.
        /// </summary>
        public cContainerIcon(DormeTra.Enums.enumInternIcons internIcon, enumHighlightColor highlightColor = enumHighlightColor.none)
        {
            try
            {
                IconType = enumIconType.intern;
                IconName = internIcon.ToString();
                HighlightColor = highlightColor;
            }
            catch (System.Exception error)
            {
                cLogManager.LogException(error);
            }
        }

        public cContainerIcon(MaterialIcons.MaterialIconType materialIcon, enumHighlightColor highlightColor = enumHighlightColor.none)
        {
            try
            {
                IconType = enumIconType.material;
                IconName = materialIcon.ToString();
                HighlightColor = highlightColor;
            }
            catch (System.Exception error)
            {
                cLogManager.LogException(error);
            }
        }

        public bool HasValue => !string.IsNullOrWhiteSpace(IconName);
    }

    public class cContainerValueHelper : cContainerValue, IContainerHelperClass
    {
        /// <summary>
        /// Follows RawValues, so three raw values give 3 and an empty list gives 0.
        /// </summary>
        public int MaxValueCount => RawValues.Count;
        public enumHealthCardDisplayTypes DisplayType { get; set; }
        public bool IsValueRequired { get; set; }
        public List<object> RawValues { get; set; } = new List<object>();
        public List<object> RawMaximizeValues { get; set; } = new List<object>();
    }

    public class cContainerIconHelper : IContainerHelperClass
    {
        public int MaxValueCount => Icons.Count;
        public bool IsValueRequired { get; set; }
        public List<cContainerIcon> Icons { get; set; } = new List<cContainerIcon>();
    }

    public class cContainerStackPanelHelper : cContainerStackPanel, IContainerHelperClass
    {
        /// <summary>
        /// Takes the largest count among the child helpers, so children counting 2 and 5 give 5. An
        /// empty list makes Max throw an InvalidOperationException.
        /// </summary>
        public int MaxValueCount => StackPanelHelperData.Max(value => value.MaxValueCount);
        public bool IsValueRequired { get; set; }
        public List<IContainerHelperClass> StackPanelHelperData { get; set; } = new List<IContainerHelperClass>();
    }

    public class cContainerContentHelper : cContainerPrimaryContent, IContainerHelperClass
    {
        /// <summary>
        /// Without Content, the helper counts as one value.
        /// </summary>
        public int MaxValueCount => Content?.MaxValueCount ?? 1;
        public IContainerHelperClass Content { get; set; }
        public bool IsValueRequired { get; set; }
    }
}
