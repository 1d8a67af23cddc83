/*
 * Numbers the job types from 1 to 34. LENGTH equals the last job's value, so it is a count and not
 * one past the end.
 */
namespace OBLEFEN.Defines
{
    /** <summary>职业类型</summary> */
    public enum JOBS
    {
        /// <summary>职业编号起始：1</summary>
        JOB_TYPE_BEGIN = 1,
        /// <summary>
        /// JOB_TYPE_BEGIN and JOB_TYPE_J01 both have the value 1. Converting 1 to text may
        /// therefore give either name.
        /// </summary>
        JOB_TYPE_J01 = 1,
        JOB_TYPE_J02 = 2,
        JOB_TYPE_J03 = 3,
        JOB_TYPE_J04 = 4,
        JOB_TYPE_J05 = 5,
        JOB_TYPE_J06 = 6,
        JOB_TYPE_J07 = 7,
        JOB_TYPE_J08 = 8,
        JOB_TYPE_J09 = 9,
        JOB_TYPE_J10 = 10,
        JOB_TYPE_J11 = 11,
        JOB_TYPE_J12 = 12,
        JOB_TYPE_J13 = 13,
        JOB_TYPE_J14 = 14,
        JOB_TYPE_J15 = 15,
        JOB_TYPE_J16 = 16,
        JOB_TYPE_J17 = 17,
        JOB_TYPE_J18 = 18,
        JOB_TYPE_J19 = 19,
        JOB_TYPE_J20 = 20,
        JOB_TYPE_J21 = 21,
        JOB_TYPE_J22 = 22,
        JOB_TYPE_J23 = 23,
        JOB_TYPE_J24 = 24,
        JOB_TYPE_J25 = 25,
        JOB_TYPE_J26 = 26,
        JOB_TYPE_J27 = 27,
        JOB_TYPE_J28 = 28,
        JOB_TYPE_J29 = 29,
        JOB_TYPE_J30 = 30,
        JOB_TYPE_J31 = 31,
        JOB_TYPE_J32 = 32,
        JOB_TYPE_J33 = 33,
        /// <summary>
        /// J34 and LENGTH both have the value 34. A loop from BEGIN to LENGTH needs &lt;= to reach
        /// the last job.
        /// </summary>
        JOB_TYPE_J34 = 34,
        /// <summary>职业数量：34 个</summary>
        LENGTH = 34,
    }
}
