-- Sales of the entitled places among the ids, latest first.
SELECT s.*,
       EXTRACT(YEAR FROM to_date(s.saledatejulian::text, 'J'))::int AS saleDateYear,
       EXTRACT(QUARTER FROM to_date(s.saledatejulian::text, 'J'))::int AS saleDateQuarter,
       (s.goingincaprate IS NOT NULL) AS hasCapRate
FROM sale s
JOIN place p ON p.id = s.id
WHERE s.id = ANY(@Ids)
  AND p.entitlementmsaid IN ({{ entitlementsSql }})
ORDER BY s.saledatejulian DESC
