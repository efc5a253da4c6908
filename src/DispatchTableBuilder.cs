/*
 * Builds a lookup table from an integer code to a HandlerEntry, with one entry for each listed
 * member of a MessageSet. For each member it calls jgk() to get the key and pairs that same member
 * with a fixed handler inside a new HandlerEntry. The order of arguments on each line is the only
 * thing that binds a member to its handler. A lookup by code therefore returns both the message
 * object the code came from and the handler chosen for it. Each call builds a new table and
 * returns it, and the method keeps no reference to it.
 */
using System.Collections.Generic;

internal sealed partial class DispatchTableBuilder
{
    /// <summary>
    /// The method is static, so it reads no instance state. The handler identifiers such as tuz are
    /// used without an instance, so they must be static members reachable from this class. The
    /// messages argument must not be null, and neither may any member read here, because every line
    /// calls jgk() on a member before Add runs. A null anywhere raises a NullReferenceException,
    /// and the caller gets no table.
    /// </summary>
    private static Dictionary<int, HandlerEntry> CreateHandlerTable(MessageSet messages)
    {
        // The capacity is at least 256, which covers the 205 entries added below, one per Add
        // line. The dictionary therefore never has to grow and rehash partway through the build.
        // At least 51 more entries fit before growth would begin. Adding lines past that still
        // works but costs a resize.
        var table = new Dictionary<int, HandlerEntry>(256);

        // Each line reads the same member twice: once to compute the key through jgk() and once to
        // store it in the entry. The key and the stored message therefore refer to the same
        // object. Dictionary.Add, unlike the indexer, throws ArgumentException when the key is
        // already present. Two members whose jgk() results collide stop the build rather than
        // silently replacing an earlier handler.
        table.Add(messages.dra.jgk(), new HandlerEntry(messages.dra, tuz));
        // Lookups don't depend on the order of these lines, because the dictionary finds entries
        // by key hash. Order only decides which Add throws first when keys collide. A member and
        // its handler are paired only by sitting on the same line, so moving a handler name to
        // another line rebinds it to a different message.
        table.Add(messages.dom.jgk(), new HandlerEntry(messages.dom, tqa));
        table.Add(messages.dmc.jgk(), new HandlerEntry(messages.dmc, tpr));
        table.Add(messages.dro.jgk(), new HandlerEntry(messages.dro, tqm));
        table.Add(messages.drd.jgk(), new HandlerEntry(messages.drd, tvi));
        table.Add(messages.dnj.jgk(), new HandlerEntry(messages.dnj, tqt));
        table.Add(messages.doy.jgk(), new HandlerEntry(messages.doy, twg));
        table.Add(messages.drg.jgk(), new HandlerEntry(messages.drg, tqy));
        table.Add(messages.dnf.jgk(), new HandlerEntry(messages.dnf, tpq));
        table.Add(messages.dpq.jgk(), new HandlerEntry(messages.dpq, ttk));
        table.Add(messages.dqu.jgk(), new HandlerEntry(messages.dqu, tpx));
        table.Add(messages.dsu.jgk(), new HandlerEntry(messages.dsu, twq));
        table.Add(messages.dnw.jgk(), new HandlerEntry(messages.dnw, tve));
        table.Add(messages.dsk.jgk(), new HandlerEntry(messages.dsk, tpz));
        table.Add(messages.dth.jgk(), new HandlerEntry(messages.dth, twb));
        table.Add(messages.dql.jgk(), new HandlerEntry(messages.dql, twp));
        table.Add(messages.dsq.jgk(), new HandlerEntry(messages.dsq, trj));
        table.Add(messages.dqi.jgk(), new HandlerEntry(messages.dqi, trq));
        table.Add(messages.dsj.jgk(), new HandlerEntry(messages.dsj, tql));
        table.Add(messages.dto.jgk(), new HandlerEntry(messages.dto, tuh));
        // The key is whatever jgk() returns at build time, and dictionary keys are fixed once
        // inserted. If jgk() later returns a different value for the same member, a lookup by the
        // new value misses, while the old value still finds the entry.
        table.Add(messages.dqg.jgk(), new HandlerEntry(messages.dqg, tpi));
        table.Add(messages.dqv.jgk(), new HandlerEntry(messages.dqv, tss));
        table.Add(messages.dmr.jgk(), new HandlerEntry(messages.dmr, tth));
        table.Add(messages.dof.jgk(), new HandlerEntry(messages.dof, tsc));
        table.Add(messages.dqr.jgk(), new HandlerEntry(messages.dqr, tvb));
        table.Add(messages.drs.jgk(), new HandlerEntry(messages.drs, ttw));
        table.Add(messages.dos.jgk(), new HandlerEntry(messages.dos, tvv));
        table.Add(messages.drn.jgk(), new HandlerEntry(messages.drn, tsa));
        table.Add(messages.dta.jgk(), new HandlerEntry(messages.dta, tvl));
        table.Add(messages.dpj.jgk(), new HandlerEntry(messages.dpj, tsv));
        table.Add(messages.dml.jgk(), new HandlerEntry(messages.dml, twf));
        table.Add(messages.drl.jgk(), new HandlerEntry(messages.drl, tua));
        table.Add(messages.drc.jgk(), new HandlerEntry(messages.drc, tpa));
        table.Add(messages.dop.jgk(), new HandlerEntry(messages.dop, toz));
        table.Add(messages.dtf.jgk(), new HandlerEntry(messages.dtf, tqz));
        table.Add(messages.dnd.jgk(), new HandlerEntry(messages.dnd, tsn));
        table.Add(messages.dmz.jgk(), new HandlerEntry(messages.dmz, tpj));
        table.Add(messages.drm.jgk(), new HandlerEntry(messages.drm, ttt));
        table.Add(messages.dsf.jgk(), new HandlerEntry(messages.dsf, tub));
        table.Add(messages.dmb.jgk(), new HandlerEntry(messages.dmb, tsp));
        table.Add(messages.dqb.jgk(), new HandlerEntry(messages.dqb, tsk));
        table.Add(messages.doq.jgk(), new HandlerEntry(messages.doq, tuk));
        table.Add(messages.dsd.jgk(), new HandlerEntry(messages.dsd, trr));
        table.Add(messages.dtw.jgk(), new HandlerEntry(messages.dtw, tpv));
        table.Add(messages.dsb.jgk(), new HandlerEntry(messages.dsb, trk));
        table.Add(messages.dsc.jgk(), new HandlerEntry(messages.dsc, ttv));
        table.Add(messages.dpw.jgk(), new HandlerEntry(messages.dpw, tus));
        table.Add(messages.dqc.jgk(), new HandlerEntry(messages.dqc, tuc));
        table.Add(messages.dtd.jgk(), new HandlerEntry(messages.dtd, trc));
        table.Add(messages.dqy.jgk(), new HandlerEntry(messages.dqy, tsf));
        // To register another message, add one line that names the member in both positions along
        // with its handler. Listing a member a second time makes the later Add throw whenever
        // jgk() returns the same value on both calls. Only keys must be distinct. Nothing here
        // stops one handler from being paired with several members.
        table.Add(messages.dpv.jgk(), new HandlerEntry(messages.dpv, tqk));
        table.Add(messages.dps.jgk(), new HandlerEntry(messages.dps, tuw));
        table.Add(messages.dst.jgk(), new HandlerEntry(messages.dst, two));
        table.Add(messages.dmn.jgk(), new HandlerEntry(messages.dmn, tqx));
        table.Add(messages.dpy.jgk(), new HandlerEntry(messages.dpy, tti));
        table.Add(messages.dqn.jgk(), new HandlerEntry(messages.dqn, tvt));
        table.Add(messages.drw.jgk(), new HandlerEntry(messages.drw, tts));
        table.Add(messages.dmw.jgk(), new HandlerEntry(messages.dmw, tsb));
        table.Add(messages.dsh.jgk(), new HandlerEntry(messages.dsh, tqu));
        table.Add(messages.dtp.jgk(), new HandlerEntry(messages.dtp, twm));
        table.Add(messages.dne.jgk(), new HandlerEntry(messages.dne, tsh));
        table.Add(messages.dmg.jgk(), new HandlerEntry(messages.dmg, twd));
        table.Add(messages.dnz.jgk(), new HandlerEntry(messages.dnz, tsr));
        table.Add(messages.dnk.jgk(), new HandlerEntry(messages.dnk, tvq));
        table.Add(messages.dtb.jgk(), new HandlerEntry(messages.dtb, tqj));
        table.Add(messages.dqa.jgk(), new HandlerEntry(messages.dqa, trb));
        table.Add(messages.dpa.jgk(), new HandlerEntry(messages.dpa, tqg));
        table.Add(messages.dpi.jgk(), new HandlerEntry(messages.dpi, tst));
        table.Add(messages.dmq.jgk(), new HandlerEntry(messages.dmq, ttq));
        table.Add(messages.dor.jgk(), new HandlerEntry(messages.dor, tvh));
        table.Add(messages.dmk.jgk(), new HandlerEntry(messages.dmk, tsz));
        table.Add(messages.dtn.jgk(), new HandlerEntry(messages.dtn, tuu));
        table.Add(messages.dng.jgk(), new HandlerEntry(messages.dng, tra));
        table.Add(messages.drf.jgk(), new HandlerEntry(messages.drf, tpw));
        table.Add(messages.dtu.jgk(), new HandlerEntry(messages.dtu, tpc));
        table.Add(messages.dnx.jgk(), new HandlerEntry(messages.dnx, tse));
        table.Add(messages.dqp.jgk(), new HandlerEntry(messages.dqp, tri));
        table.Add(messages.don.jgk(), new HandlerEntry(messages.don, trx));
        table.Add(messages.dlz.jgk(), new HandlerEntry(messages.dlz, trg));
        table.Add(messages.dqw.jgk(), new HandlerEntry(messages.dqw, tum));
        table.Add(messages.dmo.jgk(), new HandlerEntry(messages.dmo, tpl));
        table.Add(messages.dsn.jgk(), new HandlerEntry(messages.dsn, tpy));
        table.Add(messages.dlw.jgk(), new HandlerEntry(messages.dlw, trf));
        table.Add(messages.dsg.jgk(), new HandlerEntry(messages.dsg, tvn));
        table.Add(messages.dpt.jgk(), new HandlerEntry(messages.dpt, twc));
        table.Add(messages.drz.jgk(), new HandlerEntry(messages.drz, tvo));
        table.Add(messages.dnu.jgk(), new HandlerEntry(messages.dnu, tqd));
        table.Add(messages.dow.jgk(), new HandlerEntry(messages.dow, tpu));
        table.Add(messages.dnv.jgk(), new HandlerEntry(messages.dnv, trd));
        table.Add(messages.drb.jgk(), new HandlerEntry(messages.drb, tro));
        // A code that no line registers has no entry. Reading it through the indexer throws
        // KeyNotFoundException, while TryGetValue returns false. The caller decides which path it
        // takes and what an unknown code means.
        table.Add(messages.dpf.jgk(), new HandlerEntry(messages.dpf, tpf));
        table.Add(messages.dtl.jgk(), new HandlerEntry(messages.dtl, tvg));
        table.Add(messages.dnh.jgk(), new HandlerEntry(messages.dnh, tsl));
        table.Add(messages.dmy.jgk(), new HandlerEntry(messages.dmy, tty));
        table.Add(messages.dlt.jgk(), new HandlerEntry(messages.dlt, tvu));
        table.Add(messages.dti.jgk(), new HandlerEntry(messages.dti, tvm));
        table.Add(messages.dpl.jgk(), new HandlerEntry(messages.dpl, tqn));
        table.Add(messages.dsi.jgk(), new HandlerEntry(messages.dsi, tqs));
        table.Add(messages.drr.jgk(), new HandlerEntry(messages.drr, twr));
        table.Add(messages.doj.jgk(), new HandlerEntry(messages.doj, tqq));
        table.Add(messages.doe.jgk(), new HandlerEntry(messages.doe, ttr));
        table.Add(messages.dpb.jgk(), new HandlerEntry(messages.dpb, tvd));
        table.Add(messages.dmx.jgk(), new HandlerEntry(messages.dmx, tsj));
        table.Add(messages.dot.jgk(), new HandlerEntry(messages.dot, trl));
        table.Add(messages.dsw.jgk(), new HandlerEntry(messages.dsw, tsx));
        table.Add(messages.dqj.jgk(), new HandlerEntry(messages.dqj, tov));
        table.Add(messages.dqh.jgk(), new HandlerEntry(messages.dqh, tup));
        table.Add(messages.dry.jgk(), new HandlerEntry(messages.dry, tvs));
        table.Add(messages.dsv.jgk(), new HandlerEntry(messages.dsv, ttn));
        table.Add(messages.dnp.jgk(), new HandlerEntry(messages.dnp, trs));
        table.Add(messages.dri.jgk(), new HandlerEntry(messages.dri, toy));
        table.Add(messages.dre.jgk(), new HandlerEntry(messages.dre, tpb));
        table.Add(messages.dmj.jgk(), new HandlerEntry(messages.dmj, ttg));
        table.Add(messages.dmh.jgk(), new HandlerEntry(messages.dmh, tta));
        table.Add(messages.doo.jgk(), new HandlerEntry(messages.doo, tto));
        table.Add(messages.dms.jgk(), new HandlerEntry(messages.dms, twa));
        table.Add(messages.dnn.jgk(), new HandlerEntry(messages.dnn, tpt));
        table.Add(messages.dmf.jgk(), new HandlerEntry(messages.dmf, tsd));
        table.Add(messages.dpm.jgk(), new HandlerEntry(messages.dpm, tvf));
        table.Add(messages.dnm.jgk(), new HandlerEntry(messages.dnm, tqi));
        table.Add(messages.doa.jgk(), new HandlerEntry(messages.doa, twi));
        table.Add(messages.dnc.jgk(), new HandlerEntry(messages.dnc, trw));
        table.Add(messages.dpn.jgk(), new HandlerEntry(messages.dpn, twl));
        table.Add(messages.dlr.jgk(), new HandlerEntry(messages.dlr, tqc));
        table.Add(messages.drh.jgk(), new HandlerEntry(messages.drh, tvc));
        table.Add(messages.dqt.jgk(), new HandlerEntry(messages.dqt, twe));
        table.Add(messages.dmm.jgk(), new HandlerEntry(messages.dmm, tuv));
        table.Add(messages.doi.jgk(), new HandlerEntry(messages.doi, tsi));
        table.Add(messages.dtr.jgk(), new HandlerEntry(messages.dtr, tre));
        table.Add(messages.dss.jgk(), new HandlerEntry(messages.dss, tux));
        table.Add(messages.dpe.jgk(), new HandlerEntry(messages.dpe, tur));
        table.Add(messages.dox.jgk(), new HandlerEntry(messages.dox, tpp));
        table.Add(messages.dlq.jgk(), new HandlerEntry(messages.dlq, tpe));
        table.Add(messages.dmu.jgk(), new HandlerEntry(messages.dmu, tvj));
        table.Add(messages.dmi.jgk(), new HandlerEntry(messages.dmi, tte));
        table.Add(messages.dqk.jgk(), new HandlerEntry(messages.dqk, tps));
        table.Add(messages.dpg.jgk(), new HandlerEntry(messages.dpg, tou));
        table.Add(messages.dly.jgk(), new HandlerEntry(messages.dly, tso));
        table.Add(messages.drx.jgk(), new HandlerEntry(messages.drx, tun));
        table.Add(messages.drj.jgk(), new HandlerEntry(messages.drj, ttu));
        // Every call constructs a new HandlerEntry for each line. Tables from separate calls
        // therefore don't share entry objects, even though they are built from the same members
        // and handler names.
        table.Add(messages.dni.jgk(), new HandlerEntry(messages.dni, ttf));
        table.Add(messages.dnq.jgk(), new HandlerEntry(messages.dnq, tsw));
        table.Add(messages.drp.jgk(), new HandlerEntry(messages.drp, tsq));
        table.Add(messages.dlx.jgk(), new HandlerEntry(messages.dlx, twj));
        table.Add(messages.dmd.jgk(), new HandlerEntry(messages.dmd, ttb));
        table.Add(messages.dqf.jgk(), new HandlerEntry(messages.dqf, tvw));
        table.Add(messages.dna.jgk(), new HandlerEntry(messages.dna, tru));
        table.Add(messages.dma.jgk(), new HandlerEntry(messages.dma, tph));
        table.Add(messages.dte.jgk(), new HandlerEntry(messages.dte, twh));
        table.Add(messages.dsx.jgk(), new HandlerEntry(messages.dsx, tpo));
        table.Add(messages.dqd.jgk(), new HandlerEntry(messages.dqd, tut));
        table.Add(messages.dpd.jgk(), new HandlerEntry(messages.dpd, tsu));
        table.Add(messages.dpx.jgk(), new HandlerEntry(messages.dpx, tva));
        table.Add(messages.dmt.jgk(), new HandlerEntry(messages.dmt, tvy));
        table.Add(messages.dlv.jgk(), new HandlerEntry(messages.dlv, tqb));
        table.Add(messages.dsz.jgk(), new HandlerEntry(messages.dsz, tvr));
        table.Add(messages.dqx.jgk(), new HandlerEntry(messages.dqx, ttj));
        table.Add(messages.dts.jgk(), new HandlerEntry(messages.dts, tui));
        table.Add(messages.dmv.jgk(), new HandlerEntry(messages.dmv, tqr));
        table.Add(messages.dqe.jgk(), new HandlerEntry(messages.dqe, tuy));
        table.Add(messages.dov.jgk(), new HandlerEntry(messages.dov, tud));
        table.Add(messages.dok.jgk(), new HandlerEntry(messages.dok, tqw));
        table.Add(messages.dnb.jgk(), new HandlerEntry(messages.dnb, tqe));
        table.Add(messages.dpk.jgk(), new HandlerEntry(messages.dpk, ttc));
        table.Add(messages.dno.jgk(), new HandlerEntry(messages.dno, twk));
        table.Add(messages.dru.jgk(), new HandlerEntry(messages.dru, tqf));
        table.Add(messages.dpr.jgk(), new HandlerEntry(messages.dpr, tqh));
        table.Add(messages.dsr.jgk(), new HandlerEntry(messages.dsr, tvk));
        table.Add(messages.dnl.jgk(), new HandlerEntry(messages.dnl, tsg));
        table.Add(messages.dlp.jgk(), new HandlerEntry(messages.dlp, twn));
        table.Add(messages.dqo.jgk(), new HandlerEntry(messages.dqo, trp));
        table.Add(messages.dph.jgk(), new HandlerEntry(messages.dph, tul));
        table.Add(messages.doz.jgk(), new HandlerEntry(messages.doz, ttl));
        table.Add(messages.drt.jgk(), new HandlerEntry(messages.drt, trz));
        table.Add(messages.doc.jgk(), new HandlerEntry(messages.doc, tue));
        table.Add(messages.dou.jgk(), new HandlerEntry(messages.dou, tpd));
        table.Add(messages.dpz.jgk(), new HandlerEntry(messages.dpz, tvz));
        table.Add(messages.dqz.jgk(), new HandlerEntry(messages.dqz, tsy));
        table.Add(messages.dtm.jgk(), new HandlerEntry(messages.dtm, tow));
        table.Add(messages.dme.jgk(), new HandlerEntry(messages.dme, tqo));
        // For example, suppose messages.dme.jgk() and messages.dns.jgk() returned the same int.
        // The Add on the dns line would throw ArgumentException after the dme entry was already
        // stored. The half-built table would then be discarded, because the method never reaches
        // its return.
        table.Add(messages.dns.jgk(), new HandlerEntry(messages.dns, tqv));
        table.Add(messages.dtk.jgk(), new HandlerEntry(messages.dtk, tuf));
        table.Add(messages.dny.jgk(), new HandlerEntry(messages.dny, trh));
        table.Add(messages.dpu.jgk(), new HandlerEntry(messages.dpu, ttp));
        table.Add(messages.dpp.jgk(), new HandlerEntry(messages.dpp, trv));
        table.Add(messages.dod.jgk(), new HandlerEntry(messages.dod, tvp));
        table.Add(messages.dtg.jgk(), new HandlerEntry(messages.dtg, tuq));
        table.Add(messages.dqq.jgk(), new HandlerEntry(messages.dqq, trn));
        table.Add(messages.dog.jgk(), new HandlerEntry(messages.dog, tug));
        table.Add(messages.dso.jgk(), new HandlerEntry(messages.dso, tuo));
        table.Add(messages.dtq.jgk(), new HandlerEntry(messages.dtq, tsm));
        table.Add(messages.dse.jgk(), new HandlerEntry(messages.dse, ttm));
        table.Add(messages.drk.jgk(), new HandlerEntry(messages.drk, ttd));
        table.Add(messages.drq.jgk(), new HandlerEntry(messages.drq, tpg));
        table.Add(messages.dlu.jgk(), new HandlerEntry(messages.dlu, tpk));
        table.Add(messages.dob.jgk(), new HandlerEntry(messages.dob, tpn));
        table.Add(messages.dtt.jgk(), new HandlerEntry(messages.dtt, ttx));
        table.Add(messages.drv.jgk(), new HandlerEntry(messages.drv, trt));
        table.Add(messages.dtc.jgk(), new HandlerEntry(messages.dtc, tvx));
        table.Add(messages.dtj.jgk(), new HandlerEntry(messages.dtj, tpm));
        table.Add(messages.dtv.jgk(), new HandlerEntry(messages.dtv, tuj));
        table.Add(messages.dqs.jgk(), new HandlerEntry(messages.dqs, tqp));
        table.Add(messages.dsa.jgk(), new HandlerEntry(messages.dsa, ttz));
        table.Add(messages.dsy.jgk(), new HandlerEntry(messages.dsy, trm));
        // This is the last registration. If every Add succeeded, table.Count is now 205, one entry
        // per line.
        table.Add(messages.doh.jgk(), new HandlerEntry(messages.doh, tox));

        // The caller receives the only reference to the table. Changes it makes to the dictionary
        // cannot affect later calls, since each call starts again from an empty dictionary.
        return table;
    }
}
