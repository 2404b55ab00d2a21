/*
 * Maps lookup categories to short Description strings; members have no explicit values, so they
 * number from 0 in declaration order, and reordering them changes their integers.
 */
using System.ComponentModel;

namespace SafetyIncidents.Models
{
    public enum MasterTableResourceKeyPrefixEnum
    {
        [Description("IllName")]
        IncidentIllnessType,
        [Description("IncIllCause")]
        IncidentIllnessCause,
        [Description("IncTrtName")]
        IncidentTreatment,
        /// <summary>
        /// The eight members from here through AccidentConditionTypeWeather each match an
        /// AccidentConditionType member by suffix, though in a different order and not by integer
        /// value.
        /// </summary>
        [Description("LightCond")]
        AccidentConditionTypeLightCondition,
        [Description("AcdOccIn")]
        AccidentConditionTypeOccurredIn,
        [Description("RdChar")]
        AccidentConditionTypeRoadCharacter,
        [Description("RdCond")]
        AccidentConditionTypeRoadCondition,
        [Description("RdS")]
        AccidentConditionTypeRoadSurface,
        [Description("RdType")]
        AccidentConditionTypeRoadway,
        [Description("TrafCtr")]
        AccidentConditionTypeTrafficControl,
        [Description("WxCond")]
        AccidentConditionTypeWeather,
        [Description("IncGLType")]
        IncidentGLTypes,
        [Description("IncInjType")]
        IncidentInjuryType,
        [Description("IncConName")]
        IncidentConditions
    }
}
