using System;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Entity
{
    /// <summary>
    /// 广告请求参数类，存储向广告服务器请求广告时上传的参数
    /// </summary>
    class AdRequestEntity
    {
        /// <summary>
        /// 设备ID字段值 M_a
        /// </summary>
        private String _M_a = null;

        /// <summary>
        /// 获取或设置设备ID字段值
        /// </summary>
        public String M_a
        {
            // Each property is a plain pass-through to its backing field. A value that was never
            // set reads back as null, so code that reads this entity has to handle null for every
            // field.
            get { return _M_a; }
            // The setter stores whatever it is given without checking it. Null, empty or malformed
            // text is accepted here, so any validation must happen where the entity is filled or
            // read.
            set { _M_a = value; }
        }

        /// <summary>
        /// 开发者ID字段值 M_p
        /// </summary>
        private String _M_p = null;

        /// <summary>
        /// 获取或设置开发者ID字段值
        /// </summary>
        public String M_p
        {
            get { return _M_p; }
            set { _M_p = value; }
        }

        /// <summary>
        /// 时间戳字段 M_d
        /// </summary>
        private String _M_d = null;

        /// <summary>
        /// 获取或设置时间戳字段值
        /// </summary>
        public String M_d
        {
            // The timestamp is kept as a string and this class imposes no format on it, so the
            // code that sets it and the code that reads it must agree on one.
            get { return _M_d; }
            set { _M_d = value; }
        }

        /// <summary>
        /// User-Agent字段 M_u
        /// </summary>
        private String _M_u = null;

        /// <summary>
        /// 获取或设置User-Agent字段值
        /// </summary>
        public String M_u
        {
            get { return _M_u; }
            set { _M_u = value; }
        }

        /// <summary>
        /// 用户屏幕状态字段 M_sm
        /// </summary>
        private String _M_sm = null;

        /// <summary>
        /// 获取或设置用户屏幕状态字段值
        /// </summary>
        public String M_sm
        {
            get { return _M_sm; }
            set { _M_sm = value; }
        }

        /// <summary>
        /// 是否可触屏字段 M_m
        /// </summary>
        private String _M_m = null;

        /// <summary>
        /// 获取或设置是否可触屏字段值
        /// </summary>
        public String M_m
        {
            get { return _M_m; }
            set { _M_m = value; }
        }

        /// <summary>
        /// 设备名称字段 M_n
        /// </summary>
        private String _M_n = null;

        /// <summary>
        /// 获取或设置设备名称字段值
        /// </summary>
        public String M_n
        {
            get { return _M_n; }
            set { _M_n = value; }
        }

        /// <summary>
        /// 设备名称字段 M_c
        /// </summary>
        private String _M_c = null;

        /// <summary>
        /// 获取或设置设备名称字段值 M_c
        /// </summary>
        public String M_c
        {
            get { return _M_c; }
            set { _M_c = value; }
        }

        /// <summary>
        /// 国家(GPS)字段 M_g
        /// </summary>
        private String _M_g = null;

        /// <summary>
        /// 获取或设置国家(GPS)字段值 M_g
        /// </summary>
        public String M_g
        {
            get { return _M_g; }
            set { _M_g = value; }
        }

        /// <summary>
        /// 屏幕状态字段 M_ss
        /// </summary>
        private String _M_ss = null;

        /// <summary>
        /// 获取或设置屏幕状态字段值 M_ss
        /// </summary>
        public String M_ss
        {
            get { return _M_ss; }
            set { _M_ss = value; }
        }

        /// <summary>
        /// 操作系统类型字段 M_os
        /// </summary>
        private String _M_os = null;

        /// <summary>
        /// 获取或设置操作系统类型字段值 M_os
        /// </summary>
        public String M_os
        {
            get { return _M_os; }
            set { _M_os = value; }
        }

        /// <summary>
        /// 操作系统版本字段 M_pf
        /// </summary>
        private String _M_pf = null;

        /// <summary>
        /// 获取或设置操作系统版本字段值 M_pf
        /// </summary>
        public String M_pf
        {
            get { return _M_pf; }
            set { _M_pf = value; }
        }

        /// <summary>
        /// 联通字段 M_co
        /// </summary>
        private String _M_co = null;

        /// <summary>
        /// 获取或设置联通字段值 M_co
        /// </summary>
        public String M_co
        {
            get { return _M_co; }
            set { _M_co = value; }
        }

        /// <summary>
        /// 无线运营商字段 M_mo
        /// </summary>
        private String _M_mo = null;

        /// <summary>
        /// 获取或设置无线运营商字段值 M_mo
        /// </summary>
        public String M_mo
        {
            get { return _M_mo; }
            set { _M_mo = value; }
        }

        /// <summary>
        /// 用户设备剩余电池电量 M_b
        /// </summary>
        private String _M_b = null;

        /// <summary>
        /// 获取或设置用户设备剩余电池电量值 M_b
        /// </summary>
        public String M_b
        {
            // The battery level is held as text like every other field, so no numeric range is
            // enforced here.
            get { return _M_b; }
            set { _M_b = value; }
        }

        /// <summary>
        /// 网络运营商字段 M_op
        /// </summary>
        private String _M_op = null;

        /// <summary>
        /// 获取或设置网络运营商字段值 M_op
        /// </summary>
        public String M_op
        {
            get { return _M_op; }
            set { _M_op = value; }
        }
        
        /// <summary>
        /// 网络类型 M_as
        /// </summary>
        private String _M_as;

        /// <summary>
        /// 获取或设置网络类型字段值 M_as
        /// </summary>
        public String M_as
        {
            // _M_as and every field declared after it have no "= null" initializer, but as
            // reference-type fields they still default to null, the same starting value as the
            // fields above.
            get { return _M_as; }
            set { _M_as = value; }
        }

        /// <summary>
        /// 设备类型字段 M_s
        /// </summary>
        private String _M_s = null;

        /// <summary>
        /// 获取或设置设备类型字段值 M_s
        /// </summary>
        public String M_s
        {
            get { return _M_s; }
            set { _M_s = value; }
        }

        /// <summary>
        /// 设置 设备颜色深度 M_dc
        /// </summary>
        private String _M_dc;

        /// <summary>
        /// 获取或设备设备颜色深度
        /// </summary>
        public String M_dc
        {
            get { return _M_dc; }
            set { _M_dc = value; }
        }

        /// <summary>
        /// 设备制造商 M_bc
        /// </summary>
        private String _M_bc;

        /// <summary>
        /// 设备制造商
        /// </summary>
        public String M_bc
        {
            get { return _M_bc; }
            set { _M_bc = value; }
        }

        /// <summary>
        /// 设备型号 M_tc
        /// </summary>
        private String _M_tc;

        /// <summary>
        /// 设备型号
        /// </summary>
        public String M_tc
        {
            get { return _M_tc; }
            set { _M_tc = value; }
        }

        /// <summary>
        /// 应用名称 M_an
        /// </summary>
        private String _M_an;

        /// <summary>
        /// 应用名称
        /// </summary>
        public String M_an
        {
            get { return _M_an; }
            set { _M_an = value; }
        }

        /// <summary>
        /// 应用方向 M_o
        /// </summary>
        private String _M_o;
        /// <summary>
        /// 应用方向
        /// </summary>
        public String M_o
        {
            get { return _M_o; }
            set { _M_o = value; }
        }

        /// <summary>
        /// 设备语言  M_e
        /// </summary>
        private String _M_e;
        
        /// <summary>
        /// 设备语言
        /// </summary>
        public String M_e
        {
            get { return _M_e; }
            set { _M_e = value; }
        }

        /// <summary>
        /// 时区 M_tm 
        /// </summary>
        private String _M_tm;

        /// <summary>
        /// 时区
        /// </summary>
        public String M_tm
        {
            get { return _M_tm; }
            set { _M_tm = value; }
        }

        /// <summary>
        /// 设备处理器分辨率 M_db
        /// </summary>
        private String _M_db;

        /// <summary>
        /// 设备处理器分辨率
        /// </summary>
        public String M_db
        {
            get { return _M_db; }
            set { _M_db = value; }
        }

        /// <summary>
        /// 统计服务器 M_cs
        /// </summary>
        private String _M_cs;

        /// <summary>
        /// 统计服务器
        /// </summary>
        public String M_cs
        {
            get { return _M_cs; }
            set { _M_cs = value; }
        }

        /// <summary>
        /// 设备显示语言 M_to
        /// </summary>
        private String _M_to;

        /// <summary>
        /// 设备显示语言
        /// </summary>
        public String M_to
        {
            get { return _M_to; }
            set { _M_to = value; }
        }

        /// <summary>
        /// 是否使用cache
        /// </summary>
        private String _M_cache;

        /// <summary>
        /// 是否使用cache
        /// </summary>
        public String M_cache
        {
            // The cache flag is a string rather than a bool. Which values count as true or false
            // is decided entirely by the code that sets and reads it.
            get { return _M_cache; }
            set { _M_cache = value; }
        }

        /// <summary>
        /// 广告类型，直投
        /// </summary>
        private String _M_t;

        /// <summary>
        /// 广告类型，直投
        /// </summary>
        public String M_t
        {
            get { return _M_t; }
            set { _M_t = value; }
        }
    }
}
