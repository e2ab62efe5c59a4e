/*
 * Holds the settings read from a plug-in's descriptor XML, plus its list of extension entries.
 * Each extension names an extension point and carries a plain value and/or child XML that setup
 * handles interpret.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// 插件基本配置
    /// </summary>
    [Serializable]
    public class PlugInDescriptor
    {
        /// <summary>
        /// 获取或设置插件的名称
        /// </summary>
        public string PlugInName { get; set; }
        /// <summary>
        /// 获取或设置插件的标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 获取或设置插件的版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 获取或设置插件的作者
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// 获取或设置插件的二进制文件对应的全路径
        /// </summary>
        public string BinPath { get; set; }
        /// <summary>
        /// 获取或设置插件的排序索引
        /// </summary>
        public int OrderIndex { get; set; }
        /// <summary>
        /// 获取或设置插件的开关标识
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// 获取或设置插件配置文件名
        /// </summary>
        public string ConfigFileName { get; set; }
        /// <summary>
        /// 获取或设置插件扩展列表
        /// </summary>
        public List<PlugInExtension> Extensions { get; set; }

        public PlugInDescriptor()
        {
            // Extensions starts empty, so lookups on a descriptor built in code do not fail on
            // null.
            this.Extensions = new List<PlugInExtension>();
        }

        public PlugInExtension GetExtension(string extensionPoint)
        {
            // The match is exact and case-sensitive, and the first entry wins when a point is
            // listed twice. Returns null if nothing matches. An entry with a null ExtensionPoint
            // throws NullReferenceException.
            return this.Extensions.FirstOrDefault(v => v.ExtensionPoint.Equals(extensionPoint));
        }
    }

    /// <summary>
    /// 插件扩展配置
    /// </summary>
    [Serializable]
    public class PlugInExtension
    {
        public string ExtensionPoint { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Holds the serialized child elements of the descriptor's CustomConfigXml element, joined
        /// with no separator.
        /// </summary>
        public string CustomConfigXml { get; set; }
    }
}
