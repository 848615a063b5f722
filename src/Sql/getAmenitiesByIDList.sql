SELECT id, amenities, amenitiesdescription AS amenitiesDescription
FROM amenity
WHERE id = ANY(@Ids)
