SELECT id, sorder, label, units, avgsf, lowrent, highrent, avgrent, effrentpsf, avgrentpsf, sizepct, increasepct,
       scheduledincrease
FROM unit_mix
WHERE id = ANY(@Ids)
ORDER BY id, sorder
