using System;

namespace TalleNo.DataSource {
    /// <summary>
    /// Type of parameter in CAML query filter
    /// </summary>
    public enum ParameterType {
        /// <summary>
        /// Sets a value given by <see cref="DatasourceParameter.DefaultValue"/> property
        /// </summary>
        Value,

        /// <summary>
        /// Sets a value given by a specified web control's <see cref="System.Web.UI.Control.ID"/> property
        /// </summary>
        Control,

        /// <summary>
        /// Sets a value given by a specified cookie with <see cref="DatasourceParameter.ValueName"/> property
        /// </summary>
        Cookie,

        /// <summary>
        /// Sets a value given by a specified form with <see cref="DatasourceParameter.ValueName"/> property
        /// </summary>
        Form,

        /// <summary>
        /// Sets a value given by a user profile with <see cref="DatasourceParameter.ValueName"/> property
        /// </summary>
        Profil,

        /// <summary>
        /// Sets a value given by a specified query string with <see cref="DatasourceParameter.ValueName"/> property
        /// </summary>
        QueryString,

        /// <summary>
        /// Sets a value given by a specified session variable with <see cref="DatasourceParameter.ValueName"/> property
        /// </summary>
        Session
    }
}
